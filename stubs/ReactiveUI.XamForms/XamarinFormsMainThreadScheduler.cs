// Stand-in for the ReactiveUI.XamForms package's main-thread scheduler: what RxApp.MainThreadScheduler is set to
// (see Registrations), so ObserveOn(RxApp.MainThreadScheduler) in SylaLia's code posts work to Forms' main thread
// through Device.BeginInvokeOnMainThread (which the platform, here the phone host, runs).
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading;
using Xamarin.Forms;

namespace ReactiveUI.XamForms
{
    public sealed class XamarinFormsMainThreadScheduler : LocalScheduler
    {
        public static XamarinFormsMainThreadScheduler Instance { get; } = new XamarinFormsMainThreadScheduler();

        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            var work = new SingleAssignmentDisposable();
            void Run()
            {
                if (!work.IsDisposed)
                {
                    work.Disposable = action(this, state);
                }
            }

            var due = Scheduler.Normalize(dueTime);
            if (due == TimeSpan.Zero)
            {
                Device.BeginInvokeOnMainThread(Run);
                return work;
            }

            // The wait runs off the main thread; the work itself is posted to it.
            var timer = new Timer(_ => Device.BeginInvokeOnMainThread(Run), null, due, Timeout.InfiniteTimeSpan);
            return StableCompositeDisposable.Create(work, Disposable.Create(() => timer.Dispose()));
        }
    }
}
