/*
 * Offers the current time and two tick streams that emit DateTimeOffset.Now at fixed intervals,
 * restarting each time the app tracking service reports the Active state.
 */
using System;
using SylaLia.V2.Models;
using System.Reactive;
using System.Reactive.Linq;

namespace SylaLia.V2.Services.Time
{
    public class TimeService : ITimeService
    {
        public TimeService(IAppTrackingService appTrackingService)
        {
            // StartWith starts ticking on subscription, and each later Active state starts a new
            // interval that emits at once and then every 500 ms; Switch drops the previous
            // interval, and other states do not stop the current one.
            SecondsTicksNowCnx = appTrackingService
                .Where(x => x == AppState.Active)
                .Select(_ => Unit.Default)
                .StartWith(Unit.Default)
                .Select(_ => Observable.Interval(TimeSpan.FromMilliseconds(500))
                    .StartWith(0)
                    .Select(__ => DateTimeOffset.Now)
                )
                .Switch();
            
            // Same restart pattern as above, but with a 10 second interval.
            RareTicksNowCnx = appTrackingService
                .Where(x => x == AppState.Active)
                .Select(_ => Unit.Default)
                .StartWith(Unit.Default)
                .Select(_ => Observable.Interval(TimeSpan.FromSeconds(10))
                    .StartWith(0)
                    .Select(__ => DateTimeOffset.Now)
                )
                .Switch();
        }

        public DateTimeOffset Now => DateTimeOffset.Now;

        public IObservable<DateTimeOffset> SecondsTicksNowCnx { get; }
        public IObservable<DateTimeOffset> RareTicksNowCnx { get; }
    }
}
