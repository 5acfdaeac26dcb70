using System.Threading.Tasks;

namespace SylaLia.Plugin.AudioManager
{
    /// <summary>
    /// Entry point for adding, playing and recording audio. Pause, Stop, StopRecording and
    /// CancelRecording take no item, so they act on whichever item was last passed to Play or
    /// StartRecording. StopRecording keeps the recorded file, while CancelRecording discards it.
    /// Both return the recording item they acted on. The item members that do the work are
    /// internal, so callers outside this assembly must go through this interface.
    /// </summary>
    public interface IAudioManager
    {
        /// <summary>
        /// Add audio file to play list
        /// </summary>
        /// <param name="path">Path to remote sound or local file</param>
        /// <returns>Audio playback item</returns>
        Task<IAudioPlaybackItem> AddAudio(string path);

        /// <summary>
        /// Remove audio file from play list
        /// </summary>
        /// <param name="item">Audio playback item</param>
        void RemoveAudio(IAudioPlaybackItem item);

        /// <summary>
        /// Play recording item
        /// </summary>
        /// <param name="playbackItem">Audio playback item</param>
        void Play(IAudioPlaybackItem playbackItem);

        /// <summary>
        /// Pause current play item
        /// </summary>
        void Pause();

        /// <summary>
        /// Stop playing current play item
        /// </summary>
        void Stop();

        /// <summary>
        /// Create audio recording item using file template on specified path
        /// </summary>
        /// <param name="path">Path for new recording item</param>
        /// <param name="filenameTemplate">Filename template (example: Audio_.mp3). Template must have "_" at the end</param>
        /// <returns>Audio recording item</returns>
        Task<IAudioRecordingItem> CreateRecording(string path, string filenameTemplate);

        /// <summary>
        /// Start recording item
        /// </summary>
        /// <param name="recordingItem">Audio recording item</param>
        void StartRecording(IAudioRecordingItem recordingItem);

        /// <summary>
        /// Save recording
        /// </summary>
        /// <returns>Audio recording item</returns>
        IAudioRecordingItem StopRecording();

        /// <summary>
        /// Discard recording
        /// </summary>
        /// <returns>Audio recording item</returns>
        IAudioRecordingItem CancelRecording();
    }
}
