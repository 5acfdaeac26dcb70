/*
 * Android side of playback items, built on MediaPlayer. Preparation is bridged to a task that
 * completes from the Prepared or Error callback. Playback calls map to Start, Pause and a
 * pause-and-seek stop, and the player callbacks update State. Creation returns the item only once
 * the player is prepared; a failed preparation disposes the item and rethrows.
 */
using Android.Media;
using System;
using System.Timers;
using System.Threading.Tasks;
using System.IO;

namespace SylaLia.Plugin.AudioManager
{
    public sealed partial class AudioPlaybackItem
    {
        private MediaPlayer player;
        private bool platformIsPrepared;
        /// <summary>
        /// Set only while PlatformPrepareAsync awaits it. The callbacks use ?. on it, so later
        /// prepares or errors just change State.
        /// </summary>
        private TaskCompletionSource<MediaPlayer.ErrorEventArgs> tcsPrepare;

        internal static Task<IAudioPlaybackItem> CreateFromPathAsync(string path)
        {
            return new AudioPlaybackItem(path).PlatformPrepareAsync();
        }

        private async Task<IAudioPlaybackItem> PlatformPrepareAsync()
        {
            try
            {
                player = new MediaPlayer();
                player.Completion += OnCompletion;
                player.Prepared += OnPrepared;
                player.Error += OnError;

                player.Reset();
                await player.SetDataSourceAsync(FilePath);
                // The completion source exists before PrepareAsync is called, so a Prepared or
                // Error callback always finds something to complete.
                tcsPrepare = new TaskCompletionSource<MediaPlayer.ErrorEventArgs>();
                player.PrepareAsync();
                var error = await tcsPrepare.Task;
                tcsPrepare = null;
                // Prepared completes the task with null and Error completes it with its event
                // args, which are turned into an exception here.
                if (error != null)
                {
                    throw new Exception(error + Environment.NewLine + error.What);
                }

                return this;
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private TimeSpan PlatformPosition => TimeSpan.FromMilliseconds(player.CurrentPosition);

        private TimeSpan PlatformDuration => TimeSpan.FromMilliseconds(player.Duration);

        private void PlatformPlay()
        {
            if (player.IsPlaying)
            {
                return;
            }

            player.Start();
            State = AudioPlaybackState.Playing;
        }

        private void PlatformPause()
        {
            if (!player.IsPlaying)
            {
                return;
            }

            player.Pause();
            State = AudioPlaybackState.Paused;
        }

        /// <summary>
        /// Before preparation there is nothing to stop. Pausing and seeking to 0, instead of
        /// calling MediaPlayer.Stop, leaves the player prepared, so Start can replay it without
        /// preparing again.
        /// </summary>
        private void PlatformStop()
        {
            if (!platformIsPrepared)
            {
                return;
            }

            if (player.IsPlaying)
            {
                player.Pause();
            }

            player.SeekTo(0);
            State = AudioPlaybackState.Stopped;
        }

        private void OnError(object sender, MediaPlayer.ErrorEventArgs e)
        {
            State = AudioPlaybackState.Error;
            tcsPrepare?.TrySetResult(e);
        }

        private void OnPrepared(object sender, EventArgs e)
        {
            platformIsPrepared = true;
            State = AudioPlaybackState.Stopped;
            tcsPrepare?.TrySetResult(null);
        }

        /// <summary>
        /// Completion while State is Playing and the player has stopped moves State to Stopped. If
        /// the player is still playing, State is set to Playing.
        /// </summary>
        private void OnCompletion(object sender, EventArgs e)
        {
            var playing = player.IsPlaying;
            if (State == AudioPlaybackState.Playing && !playing)
            {
                State = AudioPlaybackState.Stopped;
                return;
            }

            if (playing)
            {
                State = AudioPlaybackState.Playing;
            }
        }

        /// <summary>
        /// Also reached from a failed preparation. State goes to Stopped before the handlers are
        /// detached, so StateChanged subscribers see the change.
        /// </summary>
        private void PlatformDispose()
        {
            if (player == null)
            {
                return;
            }

            if (player.IsPlaying)
            {
                player.Stop();
            }

            State = AudioPlaybackState.Stopped;
            player.Completion -= OnCompletion;
            player.Prepared -= OnPrepared;
            player.Error -= OnError;
            player.Reset();
            player.Release();
            player.Dispose();
            player = null;
        }
    }
}
