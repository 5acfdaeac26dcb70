// This machine's stand-in for the Android half of AudioPlaybackItem (AudioPlaybackItem.Android.cs, MediaPlayer):
// preparing reads the file's duration; playing runs a clock that gives the position and ends the playback when it
// reaches the duration. Nothing is heard: this machine has no speaker to play to.
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace SylaLia.Plugin.AudioManager
{
    public sealed partial class AudioPlaybackItem
    {
        /// <summary>
        /// Guards playedBefore, playClock, isPlaying and completionTimer. The caller's thread and
        /// the completion timer's callback both change them.
        /// </summary>
        private readonly object playerLock = new object();
        private readonly Stopwatch playClock = new Stopwatch();
        /// <summary>
        /// Time played before the current run. The position is this value plus the running clock.
        /// </summary>
        private TimeSpan playedBefore;
        private TimeSpan duration;
        private bool isPlaying;
        private bool platformIsPrepared;
        private Timer completionTimer;

        /// <summary>
        /// The item is returned only once its duration is read. A failed read throws instead.
        /// </summary>
        internal static Task<IAudioPlaybackItem> CreateFromPathAsync(string path)
        {
            return new AudioPlaybackItem(path).PlatformPrepareAsync();
        }

        private async Task<IAudioPlaybackItem> PlatformPrepareAsync()
        {
            try
            {
                // ReadDuration runs on the thread pool and throws for files that are neither
                // MPEG-4 nor WAV.
                duration = await Task.Run(() => HostAudioFile.ReadDuration(FilePath));
                platformIsPrepared = true;
                State = AudioPlaybackState.Stopped;
                return this;
            }
            catch
            {
                // On a failed read, the item is set to Error and disposed before the exception
                // reaches the caller.
                State = AudioPlaybackState.Error;
                Dispose();
                throw;
            }
        }

        private TimeSpan PlatformPosition
        {
            get
            {
                lock (playerLock)
                {
                    var position = playedBefore + playClock.Elapsed;
                    // Capped so that a clock running past the end never reports more than the
                    // duration.
                    return position > duration ? duration : position;
                }
            }
        }

        private TimeSpan PlatformDuration => duration;

        private void PlatformPlay()
        {
            lock (playerLock)
            {
                // Play does nothing while the item is already playing, before it is prepared, or
                // after it is disposed.
                if (isPlaying || !platformIsPrepared)
                {
                    return;
                }

                // A finished item starts again from the beginning.
                if (playedBefore >= duration)
                {
                    playedBefore = TimeSpan.Zero;
                }

                isPlaying = true;
                playClock.Restart();
                completionTimer?.Dispose();
                // A one-shot timer for the remaining time: a 10 s file paused at 4 s completes 6 s
                // after Play.
                completionTimer = new Timer(_ => OnCompletion(), null, duration - playedBefore, Timeout.InfiniteTimeSpan);
            }

            State = AudioPlaybackState.Playing;
        }

        private void PlatformPause()
        {
            lock (playerLock)
            {
                if (!isPlaying)
                {
                    return;
                }

                // Keeps the played time, so the next Play resumes from it.
                HaltClock();
            }

            State = AudioPlaybackState.Paused;
        }

        private void PlatformStop()
        {
            if (!platformIsPrepared)
            {
                return;
            }

            lock (playerLock)
            {
                if (isPlaying)
                {
                    HaltClock();
                }

                // Stop rewinds to the start, even from a paused item.
                playedBefore = TimeSpan.Zero;
            }

            State = AudioPlaybackState.Stopped;
        }

        /// <summary>The end of the file: a playing item becomes Stopped, as when MediaPlayer completes.</summary>
        private void OnCompletion()
        {
            lock (playerLock)
            {
                // The timer can fire after Pause, Stop or Dispose has taken the lock, and then
                // there is nothing left to complete.
                if (!isPlaying || IsDisposed)
                {
                    return;
                }

                HaltClock();
                // Leaves the position at the end, so the next Play starts from zero.
                playedBefore = duration;
            }

            if (State == AudioPlaybackState.Playing)
            {
                State = AudioPlaybackState.Stopped;
            }
        }

        /// <summary>
        /// Callers hold playerLock. Folds the elapsed run into playedBefore and cancels the pending
        /// completion.
        /// </summary>
        private void HaltClock()
        {
            playedBefore += playClock.Elapsed;
            playClock.Reset();
            isPlaying = false;
            completionTimer?.Dispose();
            completionTimer = null;
        }

        private void PlatformDispose()
        {
            lock (playerLock)
            {
                if (isPlaying)
                {
                    HaltClock();
                }

                completionTimer?.Dispose();
                completionTimer = null;
                // Marked unprepared so that a later Play is ignored.
                platformIsPrepared = false;
            }

            State = AudioPlaybackState.Stopped;
        }
    }
}
