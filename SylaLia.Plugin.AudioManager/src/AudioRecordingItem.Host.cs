// This machine's stand-in for the Android half of AudioRecordingItem (AudioRecordingItem.Android.cs, MediaRecorder):
// recording runs a clock; stopping writes what the "microphone" heard for that long as a real .m4a file at FilePath
// and reports Recorded.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace SylaLia.Plugin.AudioManager
{
    public sealed partial class AudioRecordingItem
    {
        private Stopwatch recordingClock;
        private bool released;

        private Task<AudioRecordingItem> PlatformPrepareAsync()
        {
            // The output file must be writable, as MediaRecorder.Prepare checks; any failure throws from here.
            using (new FileStream(FilePath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
            }

            recordingClock = new Stopwatch();
            State = AudioRecordingState.Prepared;
            return Task.FromResult(this);
        }

        private void PlatformRecord()
        {
            recordingClock.Restart();
            State = AudioRecordingState.Recording;
        }

        private void PlatformStop()
        {
            if (released)
            {
                return;
            }

            recordingClock.Stop();
            // As on the phone, a recorder is released after its one stop.
            released = true;
            try
            {
                HostAudioFile.WriteM4a(FilePath, HostAudioFile.HearMicrophone(recordingClock.Elapsed));
            }
            catch
            {
                State = AudioRecordingState.Error;
                throw;
            }

            State = AudioRecordingState.Recorded;
        }

        private void PlatformDispose()
        {
            if (State == AudioRecordingState.Recording)
            {
                PlatformStop();
            }

            released = true;
        }
    }
}
