/*
 * Platform-independent half of a playback item. It exposes State, Duration and Position and turns
 * the interface's Play, Pause and Stop into platform calls around the shared timer. It raises
 * PositionChanged once a second while playing, and once more whenever the timer stops. State
 * changes from either half go through the State setter, which raises StateChanged only on a real
 * change.
 */
using System;
using System.Timers;

namespace SylaLia.Plugin.AudioManager
{
    public sealed partial class AudioPlaybackItem : AudioItem, IAudioPlaybackItem
    {
        private AudioPlaybackState state;

        /// <summary>
        /// The timer ticks every 1000 ms.
        /// </summary>
        private AudioPlaybackItem(string path) : base(path, 1000) { }

        public event PlayerStateChangedHandler StateChanged;
        public event PositionChangedEventHandler PositionChanged;

        // ReSharper disable once UnusedMember.Global
        public AudioPlaybackState State
        {
            get => state;
            private set
            {
                if (state == value)
                {
                    return;
                }

                state = value;
                StateChanged?.Invoke(this, new PlayerStateChangedEventArgs(state));
            }
        }

        // ReSharper disable once UnusedMember.Global
        public TimeSpan Duration
        {
            get
            {
                if (!IsDisposed)
                {
                    return PlatformDuration;
                }

                throw DisposedException;
            }
        }

        // ReSharper disable once UnusedMember.Global
        public TimeSpan Position
        {
            get
            {
                if (IsDisposed)
                {
                    throw DisposedException;
                }

                // Position is zero unless the item is prepared and Playing or Paused, so a stopped
                // item reports the start.
                if (!IsActiveState || !IsPrepared)
                {
                    return TimeSpan.Zero;
                }

                return PlatformPosition;
            }
        }

        private bool IsPrepared => !IsDisposed && platformIsPrepared;
        private bool IsActiveState => State == AudioPlaybackState.Playing || State == AudioPlaybackState.Paused;

        void IAudioPlaybackItem.Play()
        {
            ThrowIfDisposed(() =>
            {
                StartTimer();
                PlatformPlay();
            });
        }

        void IAudioPlaybackItem.Pause()
        {
            ThrowIfDisposed(() =>
            {
                // Pausing first leaves State at Paused, so the final PositionChanged from
                // StopTimer carries the paused position.
                PlatformPause();
                StopTimer();
            });
        }

        void IAudioPlaybackItem.Stop()
        {
            ThrowIfDisposed(() =>
            {
                // Stopping first moves State to Stopped, so the final PositionChanged reports
                // zero.
                PlatformStop();
                StopTimer();
            });
        }


        protected override void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on the timer's thread, so subscribers receive position updates off the calling
            // thread.
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(Position));
        }

        protected override void OnTimerStopped()
        {
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(Position));
        }

        public override void Dispose()
        {
            // Repeated calls return at once. The disposed flag is set before the timer and player
            // are released.
            if (IsDisposed)
            {
                return;
            }

            base.Dispose();
            StopTimer();
            PlatformDispose();
        }
    }

    public class PlayerStateChangedEventArgs : EventArgs
    {
        public PlayerStateChangedEventArgs(AudioPlaybackState state)
        {
            State = state;
        }

        public AudioPlaybackState State { get; }
    }

    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(TimeSpan position)
        {
            Position = position;
        }

        public TimeSpan Position { get; }
    }
}
