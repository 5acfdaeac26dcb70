/*
 * Base for the playback and recording items. It holds the file path, a repeating
 * System.Timers.Timer whose ticks go to the derived item's TimerElapsed and whose stop goes to its
 * OnTimerStopped, and a disposed flag that ThrowIfDisposed checks. Derived items call StartTimer
 * when activity begins and StopTimer when it ends, and TimerElapse measures the time since the
 * last StartTimer.
 */
using System;
using System.Timers;

namespace SylaLia.Plugin.AudioManager
{
    public abstract class AudioItem : IDisposable
    {
        private readonly double tickInterval;
        private DateTime timerStartTime;

        protected bool IsDisposed;

        /// <summary>
        /// tickInterval is in milliseconds. A null, empty or whitespace path throws
        /// ArgumentException.
        /// </summary>
        protected AudioItem(string path, double tickInterval)
        {
            this.tickInterval = tickInterval;
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException("path is empty");
            }

            FilePath = path;
        }

        private Timer Timer { get; set; }

        protected TimeSpan TimerElapse => DateTime.Now - timerStartTime;

        internal string FilePath { get; }

        /// <summary>
        /// A timer that is already running is left alone, so TimerElapse keeps counting. Otherwise
        /// any old timer is discarded and a new one is started, which resets the start time.
        /// </summary>
        protected void StartTimer()
        {
            if (Timer?.Enabled ?? false)
            {
                return;
            }

            StopTimer();
            Timer = new Timer(tickInterval){AutoReset = true, Enabled = true};
            Timer.Elapsed += TimerElapsed;
            timerStartTime = DateTime.Now;
            Timer.Start();
        }

        /// <summary>
        /// OnTimerStopped runs on every call, even when no timer existed.
        /// </summary>
        protected void StopTimer()
        {
            if (Timer?.Enabled ?? false)
            {
                Timer.Elapsed -= TimerElapsed;
                Timer.Stop();
            }

            Timer?.Dispose();
            Timer = null;
            OnTimerStopped();
        }

        /// <summary>
        /// Ticks arrive on a thread pool thread, since no SynchronizingObject is set on the timer.
        /// </summary>
        protected abstract void TimerElapsed(object sender, ElapsedEventArgs e);

        protected abstract void OnTimerStopped();


        /// <summary>
        /// Throws before touching the action when disposed; the action runs only when
        /// actionInvokeCondition is true.
        /// </summary>
        protected void ThrowIfDisposed(Action action = null, bool actionInvokeCondition = true)
        {
            if (IsDisposed)
            {
                throw DisposedException;
            }

            if (actionInvokeCondition)
            {
                action?.Invoke();
            }
        }

        public virtual void Dispose()
        {
            IsDisposed = true;
        }

        protected Exception DisposedException
            => new ObjectDisposedException(GetType().FullName, $"{this} was disposed");

        public override string ToString()
        {
            return GetType().Name + " -- " + FilePath;
        }
    }
}
