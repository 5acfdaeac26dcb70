/*
 * Mock test entry whose participation window opens when Start is called, rather than at the fixed
 * StartTime. Start stamps the local start time and computes how long remains, capped at EndTime;
 * Reset clears both values. Time state uses the flexible-start overload. Passed time counts from
 * StartedTime, and time to end is the remaining interval minus the passed time, floored at zero.
 * Joining ignores submit state and is limited only by the can-join period.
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
    public class MockTestItemVm : TestItemVm, IFlexibleStartScheduleItem
    {
        public MockTestItemVm(TestData testData, Func<IScheduleTimeItem, ScheduleTimeCustomActions, ScheduleTimeManager> scheduleTimeManager, Func<TestItemVm, TestDetailsVm> testDetailsVmFactory, INavigationService navigationService, IDbCache<Guid, TestStatusPlain> testStatusCache, IDbCache<Guid, ParticipateTestPlain> participateTestCache, IVisitUpdater visitUpdater) : base(testData, scheduleTimeManager, testDetailsVmFactory, navigationService, testStatusCache, participateTestCache, visitUpdater)
        {
        }

        /// <summary>
        /// Only Start and Reset change this value; outside code cannot set it.
        /// </summary>
        public DateTimeOffset? StartedTime { get; private set; }

        public TimeSpan RemainingParticipateInterval { get; private set; }

        public void Start()
        {
            StartedTime = DateTimeOffset.Now;

            var startedEndExpected = StartedTime?.Add(ParticipateInterval);
            // The window is capped at EndTime. Example: a 45 min interval started at 14:30 with
            // EndTime 15:00 is cut to end at 15:00.
            var startedEnd = startedEndExpected < EndTime ? startedEndExpected : EndTime;
            // Continuing the example, this gives 30 min. A start after EndTime gives a negative
            // interval.
            RemainingParticipateInterval = TimeSpan.FromSeconds(startedEnd.Value.Subtract(StartedTime.Value).TotalSeconds);
        }

        public void Reset()
        {
            StartedTime = null;
            RemainingParticipateInterval = TimeSpan.Zero;
        }

        /// <summary>
        /// The cast routes to the flexible-start overload of TimeState.
        /// </summary>
        public override void UpdateTimeState(DateTimeOffset now) => TimeState = SchedulePeriodsEx.TimeState((IFlexibleStartScheduleItem)this, now);

        /// <summary>
        /// The result is zero before Start or outside Started or IsEnding. Otherwise it is whole
        /// seconds since StartedTime.
        /// </summary>
        public override TimeSpan GetPassedPeriodFromStart(DateTimeOffset now) =>
            TimeState != ScheduleTimeState.Started && TimeState != ScheduleTimeState.IsEnding
                || StartedTime == null
                ? TimeSpan.Zero
                : TimeSpan.FromSeconds(now.ToUnixTimeSeconds() - StartedTime.Value.ToUnixTimeSeconds());

        /// <summary>
        /// Example: 1800 s remaining with 600 s passed gives 1200 s. Any negative difference
        /// becomes zero.
        /// </summary>
        public override TimeSpan TimePeriodToEnd =>
            TimeState != ScheduleTimeState.Started && TimeState != ScheduleTimeState.IsEnding
                ? TimeSpan.Zero
                : (TimeSpan.FromSeconds(RemainingParticipateInterval.TotalSeconds - TimeInfo.PassedPeriodFromStart.TotalSeconds) is var remainInterval) &&
                  remainInterval > TimeSpan.Zero
                    ? remainInterval
                    : TimeSpan.Zero;

        /// <summary>
        /// Any submit state permits joining a mock test.
        /// </summary>
        protected override bool CanJoinWithSubmitState(SubmitState submitState) => true;

        /// <summary>
        /// Joining by time is allowed only within the can-join period.
        /// </summary>
        protected override bool CanJoinWithTimeState(ScheduleTimeState timeState) => timeState.IsInCanJoinPeriod();
    }
}
