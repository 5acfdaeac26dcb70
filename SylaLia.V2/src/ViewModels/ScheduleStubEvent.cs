/*
 * Placeholder entry in the schedule list that carries only a start time and does no refreshing or
 * time-state updating of its own.
 */
using System;
using SylaLia.V2.Models.Schedule;

namespace SylaLia.V2.ViewModels
{
    /// <summary>
    /// Used for Current Time stub for showing in Schedule list
    /// </summary>
    public class ScheduleStubEvent : ScheduleItemVm
    {
        public ScheduleStubEvent(System.DateTimeOffset startTime)
        {
            StartTime = startTime;
        }

        /// <summary>
        /// Completes at once without emitting, so subscribers get no refresh signals.
        /// </summary>
        public override System.IObservable<System.Reactive.Unit> Refresh => System.Reactive.Linq.Observable.Empty<System.Reactive.Unit>();
        /// <summary>
        /// Left empty, so TimeState keeps whatever value it was given elsewhere.
        /// </summary>
        public override void UpdateTimeState(System.DateTimeOffset now)
        {
        }
        public override TimeSpan GetPassedPeriodFromStart(DateTimeOffset now)
        {
            if (TimeState != ScheduleTimeState.Started && TimeState != ScheduleTimeState.IsEnding)
            {
                return System.TimeSpan.Zero;
            }
            // Uses whole Unix seconds, so sub-second parts are dropped: from 10:00:00.9 to
            // 10:00:05.2 gives 5 seconds.
            return TimeSpan.FromSeconds(now.ToUnixTimeSeconds() - StartTime.ToUnixTimeSeconds());
        }

        public override TimeSpan TimePeriodToEnd
        {
            get
            {
                if (TimeState != ScheduleTimeState.Started && TimeState != ScheduleTimeState.IsEnding)
                {
                    return TimeSpan.Zero;
                }
                // Remaining time is ParticipateInterval less TimeInfo.PassedPeriodFromStart, not
                // the value from GetPassedPeriodFromStart.
                return TimeSpan.FromSeconds(ParticipateInterval.TotalSeconds - TimeInfo.PassedPeriodFromStart.TotalSeconds);
            }
        }
    }
}
