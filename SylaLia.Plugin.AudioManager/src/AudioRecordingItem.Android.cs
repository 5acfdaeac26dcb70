/*
 * Android side of recording items, built on MediaRecorder, which writes AAC audio in an MPEG-4
 * container to FilePath. Each step sets State, and recorder errors move it to Error.
 */
using Android.Media;
using System.IO;
using System.Threading.Tasks;

namespace SylaLia.Plugin.AudioManager
{
    public sealed partial class AudioRecordingItem
    {
        private MediaRecorder recorder;

        // ReSharper disable once UnusedMethodReturnValue.Local
        private Task<AudioRecordingItem> PlatformPrepareAsync()
        {
            recorder = new MediaRecorder();
            recorder.Error += OnError;
            recorder.SetAudioSource(AudioSource.Mic);
            recorder.SetOutputFormat(OutputFormat.Mpeg4);
            recorder.SetOutputFile(FilePath);
            recorder.SetAudioEncoder(AudioEncoder.Aac);
            recorder.Prepare();
            State = AudioRecordingState.Prepared;

            return Task.FromResult(this);
        }

        private void PlatformRecord()
        {
            recorder.Start();
            State = AudioRecordingState.Recording;
        }

        /// <summary>
        /// The recorder is released right after stopping, so it cannot record again.
        /// </summary>
        private void PlatformStop()
        {
            recorder.Stop();
            recorder.Release();
            State = AudioRecordingState.Recorded;
        }

        private void OnError(object sender, MediaRecorder.ErrorEventArgs e)
        {
            State = AudioRecordingState.Error;
        }


        private void PlatformDispose()
        {
            if (State == AudioRecordingState.Recording)
            {
                PlatformStop();
            }

            recorder.Error -= OnError;
            recorder?.Dispose();
        }
    }
}
