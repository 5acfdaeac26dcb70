/*
 * Platform-independent half of a recording item. It creates an empty output file, prepares the
 * recorder, and allows one Prepared → Recording → Recorded pass, raising TimeTick every 500 ms
 * with the time since recording began. Stopping with cancel, or disposing an item that never
 * reached Recorded, deletes the file. Only a normally stopped recording leaves a file for Result
 * to describe.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Timers;

namespace SylaLia.Plugin.AudioManager
{
    public sealed partial class AudioRecordingItem : AudioItem, IAudioRecordingItem
    {
        private AudioRecordingState state;

        private AudioRecordingItem(string path) : base(path, 500) { }

        public event RecordingStateChangedHandler StateChanged;
        public event RecordingTimeChangedHandler TimeTick;

        public AudioRecordingState State
        {
            get => state;
            private set
            {
                if (state == value)
                {
                    return;
                }

                state = value;
                StateChanged?.Invoke(this, new RecorderStateChangedEventArgs(state));
            }
        }

        /// <summary>
        /// From any state but Prepared, including Recorded and Error, the call does nothing, so an
        /// item records only once.
        /// </summary>
        void IAudioRecordingItem.Record()
        {
            ThrowIfDisposed();
            if (State != AudioRecordingState.Prepared)
            {
                return;
            }

            PlatformRecord();
            StartTimer();
        }

        void IAudioRecordingItem.Stop(bool cancel)
        {
            ThrowIfDisposed();
            if (State != AudioRecordingState.Recording)
            {
                return;
            }

            // The timer is stopped first, so TimeTick reports zero before the state moves to
            // Recorded.
            StopTimer();
            PlatformStop();
            if (cancel)
            {
                CheckFile(FilePath);
            }
        }

        public IAudioRecordingResult Result
        {
            get
            {
                // Availability is judged only by the file existing, so this also works on an item
                // already disposed after a normal stop.
                if (string.IsNullOrWhiteSpace(FilePath) || !File.Exists(FilePath))
                {
                    throw new InvalidProgramException("Audio record is not available for path: " + FilePath);
                }

                return new AudioRecordingResult(FilePath, "audio/mp4", "m4a");
            }
        }

        internal static Task<AudioRecordingItem> CreateFromOutputPathAsync(string path, string filenameTemplate, bool deleteIfFileExists = false)
        {
            bool fileCreated = false;
            try
            {
                // For template "rec_{0}" at 1234 Unix seconds, the name is "rec_1234".
                // ChangeExtension then makes it "rec_1234.m4a", replacing any extension the
                // template gave.
                path = Path.Combine(path, string.Format(filenameTemplate, DateTimeOffset.Now.ToUnixTimeSeconds()));
                path = Path.ChangeExtension(path, "m4a");
                CreateFile(path, deleteIfFileExists);
                // Only once the empty file exists does a later failure delete it again.
                fileCreated = true;
                return new AudioRecordingItem(path).PlatformPrepareAsync();
            }
            catch
            {
                if (fileCreated)
                {
                    CheckFile(path);
                }
                throw;
            }
        }

        /// <summary>
        /// Does nothing when the path is blank or no file is there. An existing file is deleted,
        /// or, with deleteIfFileExists false, ArgumentException is thrown.
        /// </summary>
        private static void CheckFile(string filePath, bool deleteIfFileExists = true)
        {
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                return;
            }


            if (!deleteIfFileExists)
            {
                throw new ArgumentException("File Already Exists " + filePath);
            }

            File.Delete(filePath);
        }

        /// <summary>
        /// The existing-file check runs first, the directory is created when missing, and the new
        /// empty file is closed at once so no handle stays open.
        /// </summary>
        private static void CreateFile(string filePath, bool deleteIfFileExists)
        {
            CheckFile(filePath, deleteIfFileExists);
            string directoryName = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            File.Create(filePath).Close();
        }

        protected override void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            TimeTick?.Invoke(this, new RecordingTimeChangedEventArgs(TimerElapse));
        }

        protected override void OnTimerStopped()
        {
            TimeTick?.Invoke(this, new RecordingTimeChangedEventArgs(TimeSpan.Zero));
        }

        public override void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            // State is read before PlatformDispose, which stops a running recording and moves it
            // to Recorded. For example, disposing while Recording still deletes the file, because
            // the captured state was Recording.
            var state = State;

            base.Dispose();
            PlatformDispose();
            if (state != AudioRecordingState.Recorded)
            {
                CheckFile(FilePath);
            }
        }
    }


    public class AudioRecordingResult : IAudioRecordingResult
    {
        public AudioRecordingResult(string path, string mimeType, string extension)
        {
            Path = path;
            MimeType = mimeType;
            Extension = extension;
        }

        public string Path { get; }

        public string MimeType { get; }

        public string Extension { get; }

        /// <summary>
        /// Each access opens a new read stream that the caller must dispose.
        /// </summary>
        public Stream Stream => File.OpenRead(Path);
    }

    public class RecorderStateChangedEventArgs : EventArgs
    {
        public RecorderStateChangedEventArgs(AudioRecordingState state)
        {
            State = state;
        }

        public AudioRecordingState State { get; }
    }

    public class RecordingTimeChangedEventArgs : EventArgs
    {
        public RecordingTimeChangedEventArgs(TimeSpan time)
        {
            Time = time;
        }

        public TimeSpan Time { get; }
    }
}
