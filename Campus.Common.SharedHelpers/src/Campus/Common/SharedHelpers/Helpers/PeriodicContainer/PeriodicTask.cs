/*
 * Runs async work on a System.Threading.Timer once every interval. Start arms the timer and Stop
 * disarms it. Each tick calls the work on the pool thread, or marshals it to the main thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Campus.Common.SharedHelpers.Helpers.PeriodicContainer
{
    /// <summary>
    /// Runs the work every interval in the background (or on the main thread), never two runs at once.
    /// </summary>
    public class PeriodicTask : IDisposable
    {
        private readonly TimeSpan interval;
        private readonly Func<Task> work;
        private readonly bool onMainThread;
        private readonly Timer timer;
        private int running;

        public PeriodicTask(TimeSpan interval, Func<Task> work, bool onMainThread)
        {
            this.interval = interval;
            this.work = work;
            this.onMainThread = onMainThread;
            // Created disarmed, so nothing runs until Start.
            timer = new Timer(_ => Tick(), null, Timeout.Infinite, Timeout.Infinite);
        }

        public void Start() => timer.Change(interval, interval);

        public void Stop() => timer.Change(Timeout.Infinite, Timeout.Infinite);

        private async void Tick()
        {
            // A tick that comes while the previous run is still going is dropped, not queued. With
            // 5 s of work on a 1 s interval, about four ticks are skipped.
            if (Interlocked.Exchange(ref running, 1) == 1) return;
            try
            {
                await (onMainThread ? Device.InvokeOnMainThreadAsync(work) : work());
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine($"{nameof(PeriodicTask)} failed: {e}");
            }
            finally
            {
                running = 0;
            }
        }

        public void Dispose() => timer.Dispose();
    }
}
