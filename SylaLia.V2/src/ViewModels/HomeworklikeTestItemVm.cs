/*
 * Test entry whose participation window opens when the user calls Start, rather than at the fixed
 * StartTime. Start stamps the local start time and computes how long remains, capped at EndTime;
 * Reset clears both values. Time state uses the flexible-start overload. Passed time counts from
 * StartedTime, and time to end is the remaining interval minus the passed time, floored at zero.
 * Until Start runs, both computed periods are zero.
 */
using System;
using System.Runtime.CompilerServices;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Models.Test;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.Views.Classroom;
using Campus.API.V2.RestClient.DTOs.Schedule;

namespace SylaLia.V2.ViewModels
{
    public class HomeworklikeTestItemVm : TestItemVm, IFlexibleStartScheduleItem
    {
        public HomeworklikeTestItemVm(TestData testData, Func<IScheduleTimeItem, ScheduleTimeCustomActions, ScheduleTimeManager> scheduleTimeManager, Func<TestItemVm, TestDetailsVm> testDetailsVmFactory, INavigationService navigationService, IDbCache<Guid, TestStatusPlain> testStatusCache, IDbCache<Guid, ParticipateTestPlain> participateTestCache, IVisitUpdater visitUpdater) : base(testData, scheduleTimeManager, testDetailsVmFactory, navigationService, testStatusCache, participateTestCache, visitUpdater)
        {
        }

        /// <summary>
        /// The setter is public, but setting it directly leaves RemainingParticipateInterval
        /// unchanged; only Start computes that value.
        /// </summary>
        public DateTimeOffset? StartedTime { get; set; }

        public TimeSpan RemainingParticipateInterval { get; private set; }

        public void Start()
        {
            StartedTime = DateTimeOffset.Now;

            var startedEndExpected = StartedTime?.Add(ParticipateInterval);
            // The window is capped at EndTime. Example: a 60 min interval started at 10:30 with
            // EndTime 11:00 gives an expected end of 11:30, so 11:00 is used.
            var startedEnd = startedEndExpected < EndTime ? startedEndExpected : EndTime;
            // Continuing the example, this gives 30 min. If Start runs after EndTime, the result
            // is negative.
            RemainingParticipateInterval = TimeSpan.FromSeconds(startedEnd.Value.Subtract(StartedTime.Value).TotalSeconds);
        }

        public void Reset()
        {
            StartedTime = null;
            RemainingParticipateInterval = TimeSpan.Zero;
        }

        /// <summary>
        /// The cast selects the flexible-start overload of TimeState.
        /// </summary>
        public override void UpdateTimeState(DateTimeOffset now) => TimeState = SchedulePeriodsEx.TimeState((IFlexibleStartScheduleItem)this, now);

        /// <summary>
        /// The result is zero outside Started or IsEnding, or before Start has stamped a time.
        /// </summary>
        public override TimeSpan GetPassedPeriodFromStart(DateTimeOffset now) =>
            TimeState != ScheduleTimeState.Started && TimeState != ScheduleTimeState.IsEnding
                || StartedTime == null
                    ? TimeSpan.Zero
                    : TimeSpan.FromSeconds(now.ToUnixTimeSeconds() - StartedTime.Value.ToUnixTimeSeconds());

        /// <summary>
        /// The result is floored at zero. Example: 1800 s remaining with 1900 s passed gives zero,
        /// not -100 s.
        /// </summary>
        public override TimeSpan TimePeriodToEnd =>
            TimeState != ScheduleTimeState.Started && TimeState != ScheduleTimeState.IsEnding
                ? TimeSpan.Zero
                : (TimeSpan.FromSeconds(RemainingParticipateInterval.TotalSeconds - TimeInfo.PassedPeriodFromStart.TotalSeconds) is var remainInterval) &&
                  remainInterval > TimeSpan.Zero
                    ? remainInterval
                    : TimeSpan.Zero;

        /// <summary>
        /// Joining by time is allowed only within the can-join period.
        /// </summary>
        protected override bool CanJoinWithTimeState(ScheduleTimeState timeState) => timeState.IsInCanJoinPeriod();
    }
}
