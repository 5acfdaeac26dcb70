using System;

namespace SylaLia.Plugin.AudioManager
{
    /// <summary>
    /// Decribes recording
    /// <see cref="IDisposable"/>
    /// </summary>
    public interface IAudioRecordingItem : IDisposable
    {
        /// <summary>
        /// Start recording
        /// </summary>
        internal void Record();

        /// <summary>
        /// Stop recording
        /// </summary>
        /// <param name="cancel">Cancel flag</param>
        internal void Stop(bool cancel = false);

        /// <summary>
        /// Recorder state changed event
        /// </summary>
        event RecordingStateChangedHandler StateChanged;

        /// <summary>
        /// Recording time changed event
        /// </summary>
        event RecordingTimeChangedHandler TimeTick;
    }
}
