/*
 * Drives a schedule's time-based updates by choosing a polling rate from its time state. The
 * constructor computes the state once, then recomputes it whenever start, end, duration or
 * participate interval change. Each change of the derived polling period disposes the previous
 * ticker and starts a new one at seconds or rare rate, or none when idle. Every tick recomputes
 * the time state, which can itself move the schedule into another period. Callers hook in through
 * optional callbacks, and Dispose stops everything.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services.Time;
using ReactiveUI;

namespace SylaLia.Views.Classroom
{
    /// <summary>
    /// Optional callbacks: Seconds runs after each seconds-rate refresh and after a TimeInfo reset,
    /// Rare on every tick at either rate, and IdleCleanup when the schedule turns idle; idle
    /// cleanup also calls the other two.
    /// </summary>
    public class ScheduleTimeCustomActions
    {
        public Action Seconds { get; set; }
        public Action Rare { get; set; }
        public Action IdleCleanup { get; set; }
    }

    public class ScheduleTimeManager : IDisposable
    {
        private readonly Action _secondsAction;
        private readonly Action _rareAction;
        private readonly Action _idleCleanupAction;
        /// <summary>
        /// Ticker subscription for the current polling period; it is replaced on each period change
        /// and left disposed while idle.
        /// </summary>
        private IDisposable _currentPeriodTrackingLifetime;
        private readonly CompositeDisposable _subscriptions = new CompositeDisposable();

        public ScheduleTimeManager(IScheduleTimeItem schedule, ScheduleTimeCustomActions customActions,
            ITimeService timeService)
        {
            // When IsDefault reports true, the three action fields stay null and every ?.Invoke
            // below does nothing.
            if (!customActions.IsDefault())
            {
                _secondsAction = customActions.Seconds;
                _rareAction = customActions.Rare;
                _idleCleanupAction = customActions.IdleCleanup;
            }


            // Computes the state before subscribing, so the first TimeState emitted below already
            // reflects the current time.
            schedule.UpdateTimeState(timeService.Now);

            // Throttle waits for 50 ms of quiet, so setting start and end together causes a single
            // recompute; while idle, this is the only path that recomputes the state.
            _subscriptions.Add(schedule
                .WhenAnyValue(
                    p => p.StartTime,
                    p => p.EndTime,
                    p => p.Duration,
                    p => p.ParticipateInterval
                )
                .ToSignal()
                .Throttle(TimeSpan.FromMilliseconds(50))
                .Subscribe(_ => { schedule.UpdateTimeState(timeService.Now); }));

            // After mapping the state to a polling period, only an actual change of period passes,
            // so state changes that map to the same period keep the running ticker.
            _subscriptions.Add(schedule.WhenAnyValue(p => p.TimeState)
                .LogInformation(ts => $"{schedule.Name} TimeState - {ts}")
                .Select(ts => ts.ToPeriod())
                .DistinctUntilChanged()
                .LogInformation(pp => $"{schedule.Name} PollingPeriod - {pp}")
                .Subscribe(ps =>
                {
                    // Stops the old ticker first, so at most one ticker updates the schedule at a
                    // time.
                    _currentPeriodTrackingLifetime?.Dispose();
                    schedule.TimePollingPeriod = ps;
                    switch (ps)
                    {
                        case SchedulePollingPeriod.Seconds:
                            // StartWith runs the first update immediately instead of waiting for a
                            // tick; the final UpdateTimeState can change TimeState and re-enter
                            // this handler to switch period.
                            _currentPeriodTrackingLifetime = timeService.SecondsTicksNowCnx.StartWith(timeService.Now)
                                .Subscribe(now =>
                                {
                                    PerformUpdatesInRarePeriod(schedule, now);
                                    PerformUpdatesInSecondsPeriod(schedule, now);
                                    schedule.UpdateTimeState(now);
                                });
                            break;
                        case SchedulePollingPeriod.Rare:
                            // Resets TimeInfo when entering rare polling, so per-second values do
                            // not linger at the slower rate.
                            PerformSecondsPeriodCleanup(schedule);
                            _currentPeriodTrackingLifetime = timeService.RareTicksNowCnx.StartWith(timeService.Now)
                                .Subscribe(now =>
                                {
                                    PerformUpdatesInRarePeriod(schedule, now);
                                    schedule.UpdateTimeState(now);
                                });
                            break;
                        // No ticker is started, so the state changes again only through the
                        // property subscription above.
                        case SchedulePollingPeriod.Idle:
                            PerformIdleCleanup(schedule);
                            break;
                    }
                }));
        }


        /// <summary>
        /// Ignores both arguments and only invokes the rare callback.
        /// </summary>
        private void PerformUpdatesInRarePeriod(IScheduleTimeItem schedule, DateTimeOffset now)
        {
            _rareAction?.Invoke();
        }

        private void PerformUpdatesInSecondsPeriod(IScheduleTimeItem schedule, DateTimeOffset now)
        {
            // TimeInfo is created on first use and then updated in place on each tick.
            schedule.TimeInfo ??= new ScheduleTimeExtraInfo();

            schedule.TimeInfo.IsInEventPeriod = schedule.TimeState.IsInEventPeriod();
            schedule.TimeInfo.IsLive = schedule.TimeState.IsInLivePeriod();
            schedule.TimeInfo.CanJoin = schedule.TimeState.IsInCanJoinPeriod();
            schedule.TimeInfo.HasStarted = schedule.TimeState == ScheduleTimeState.Started;
            schedule.TimeInfo.IsEnding = schedule.TimeState == ScheduleTimeState.IsEnding;
            schedule.TimeInfo.HasPassed = schedule.TimeState == ScheduleTimeState.HasPassed;

            // A zero TimeStartOnServer selects the local countdown. With StartTime at unix
            // 1,000,030 and now at 1,000,000 in the Upcoming or CanJoin state it is 30 s, and in
            // any other state zero; it counts whole seconds, since ToUnixTimeSeconds drops
            // fractions.
            if (schedule.TimeInfo.TimeStartOnServer == TimeSpan.Zero)
            {
                schedule.TimeInfo.UpcomingPeriodCountdown = schedule.TimeState == ScheduleTimeState.Upcoming ||
                                                            schedule.TimeState == ScheduleTimeState.CanJoin
                    ? TimeSpan.FromSeconds(schedule.StartTime.ToUnixTimeSeconds() - now.ToUnixTimeSeconds())
                    : TimeSpan.Zero;
            }
            else
            {
                // Here TimeStartOnServer is treated as an absolute Unix time in seconds: 1,000,030
                // s minus now at 1,000,000 gives 30 s, with no state check, so the value turns
                // negative after that point.
                schedule.TimeInfo.UpcomingPeriodCountdown =
                    schedule.TimeInfo.TimeStartOnServer.Add(-TimeSpan.FromSeconds(now.ToUnixTimeSeconds()));
            }


            schedule.TimeInfo.PassedPeriodFromStart = schedule.GetPassedPeriodFromStart(now);
            schedule.TimeInfo.TimePeriodToEnd = schedule.TimePeriodToEnd;

            // Fraction of the participate interval already used: 15 minutes left of 60 gives 1 -
            // 900/3600 = 0.75; this is double division, so a zero interval yields infinity or NaN
            // rather than an exception.
            schedule.TimeInfo.TimePeriodToEndProgress =
                1d - schedule.TimeInfo.TimePeriodToEnd.TotalSeconds / schedule.ParticipateInterval.TotalSeconds;
            _secondsAction?.Invoke();
        }

        private void PerformSecondsPeriodCleanup(IScheduleTimeItem schedule)
        {
            // The Default value replaces any per-second values, and the seconds callback then lets
            // listeners see the reset.
            schedule.TimeInfo = ScheduleTimeExtraInfo.Default;
            _secondsAction?.Invoke();
        }

        private void PerformRarePeriodCleanup(IScheduleTimeItem schedule)
        {
            PerformSecondsPeriodCleanup(schedule);
            _rareAction?.Invoke();
        }

        /// <summary>
        /// Resets TimeInfo, then runs the seconds, rare and idle callbacks in that order.
        /// </summary>
        private void PerformIdleCleanup(IScheduleTimeItem schedule)
        {
            PerformRarePeriodCleanup(schedule);
            _idleCleanupAction?.Invoke();
        }

        /// <summary>
        /// Disposes the subscriptions first, so the period handler cannot start a new ticker, then
        /// stops the current one.
        /// </summary>
        public void Dispose()
        {
            _subscriptions.Dispose();
            _currentPeriodTrackingLifetime?.Dispose();
        }
    }
}
