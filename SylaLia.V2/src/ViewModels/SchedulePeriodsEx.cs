/*
 * Works out which ScheduleTimeState a schedule item is in at a given moment. Each item kind has
 * its own table that pairs a state with a predicate over the item and the moment. The matching
 * TimeState extension walks that table and returns the first state whose predicate holds, so the
 * order of entries sets priority: Invalid is tested first, and Unknown, whose predicate is always
 * true, is the final fallback. Several predicates read UtcNow instead of the passed moment, so
 * results also depend on the current UTC date.
 */
using System.Collections.Generic;
using System.Linq;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models.Schedule;

namespace SylaLia.V2.ViewModels
{
    public static class SchedulePeriodsEx
    {
        /// <summary>
        /// Table for test items. IsEnding is listed before Started, and their windows overlap. For
        /// a 60-minute item, IsEnding opens at 0.899 of the duration (53 min 56.4 s), while
        /// Started's span runs to 0.901 (54 min 3.6 s), so IsEnding wins in that overlap. CanJoin
        /// comes before Upcoming, so the CANJOIN_PERIOD check takes priority over the
        /// UPCOMING_PERIOD one. UpcomingToday and Tomorrow compare the start's date with today's
        /// UTC date and ignore now.
        /// </summary>
        static readonly IDictionary<ScheduleTimeState, System.Func<ISchedulePeriodItem, System.DateTimeOffset, bool>> testItemVmPeriods
            = new Dictionary<ScheduleTimeState, System.Func<ISchedulePeriodItem, System.DateTimeOffset, bool>>
            {
                { ScheduleTimeState.Invalid,            (timeInfo, now) => timeInfo.IsInvalid() },
                { ScheduleTimeState.Unactual,           (timeInfo, now) => timeInfo.StartTime.IsInPeriodOf(System.DateTimeOffset.MinValue, System.DateTimeOffset.UtcNow.Date.Subtract(Constants.UNACTUAL_PERIOD)) },
                { ScheduleTimeState.WasYesterday,       (timeInfo, now) => now.IsInPeriodOf(timeInfo.EndTime, System.DateTimeOffset.UtcNow.Date.Subtract(Constants.UNACTUAL_PERIOD)) },
                { ScheduleTimeState.HasPassed,          (timeInfo, now) => now.IsInPeriodOf(timeInfo.EndTime, System.DateTimeOffset.UtcNow.Date.AddDays(1)) },
                { ScheduleTimeState.IsEnding,           (timeInfo, now) => now.IsInPeriodOf(timeInfo.StartTime.Add(timeInfo.Duration*0.899), timeInfo.EndTime) },
                { ScheduleTimeState.Started,            (timeInfo, now) => now.IsInPeriodOf(timeInfo.StartTime, timeInfo.Duration*0.901) },
                { ScheduleTimeState.CanJoin,            (timeInfo, now) => now.IsInPeriodOf(Constants.CANJOIN_PERIOD, timeInfo.StartTime) },
                { ScheduleTimeState.Upcoming,           (timeInfo, now) => now.IsInPeriodOf(Constants.UPCOMING_PERIOD, timeInfo.StartTime) },
                { ScheduleTimeState.UpcomingToday,      (timeInfo, now) => timeInfo.StartTime.Date == System.DateTimeOffset.UtcNow.Date },
                { ScheduleTimeState.Tomorrow,           (timeInfo, now) => timeInfo.StartTime.Date == System.DateTimeOffset.UtcNow.Date.AddDays(1) },
                { ScheduleTimeState.InFuture,           (timeInfo, now) => timeInfo.StartTime.IsInFuture() },
                { ScheduleTimeState.Unknown,            (timeInfo, now) => true },
            };
        /// <summary>
        /// Table for flexible-start items, whose live phases run from StartedTime rather than from
        /// the scheduled start. HasPassed, IsEnding and Started each need StartedTime to have a
        /// value and measure against RemainingParticipateInterval. While StartedTime is null they
        /// all fail, and evaluation falls through to CanJoin, which holds from StartTime until
        /// FLEXIBLE_CANJOIN_THRESHOLD_PERIOD before EndTime. For example, with StartedTime set and
        /// a 40-minute remaining interval, HasPassed holds once now reaches StartedTime plus 40
        /// minutes. This table has no Upcoming entry.
        /// </summary>
        static readonly IDictionary<ScheduleTimeState, System.Func<IFlexibleStartScheduleItem, System.DateTimeOffset, bool>> flexibleStartScheduleItemPeriods
            = new Dictionary<ScheduleTimeState, System.Func<IFlexibleStartScheduleItem, System.DateTimeOffset, bool>>
            {
                { ScheduleTimeState.Invalid,            (timeInfo, now) => timeInfo.IsInvalid() },
                { ScheduleTimeState.Unactual,           (timeInfo, now) => timeInfo.StartTime.IsInPeriodOf(System.DateTimeOffset.MinValue, System.DateTimeOffset.UtcNow.Date.Subtract(Constants.UNACTUAL_PERIOD)) },
                { ScheduleTimeState.WasYesterday,       (timeInfo, now) => now.IsInPeriodOf(timeInfo.EndTime, System.DateTimeOffset.UtcNow.Date.Subtract(Constants.UNACTUAL_PERIOD)) },
                { ScheduleTimeState.HasPassed,          (timeInfo, now) => timeInfo.StartedTime.HasValue && now >= timeInfo.StartedTime.Value.Add(timeInfo.RemainingParticipateInterval) },
                { ScheduleTimeState.IsEnding,           (timeInfo, now) => timeInfo.StartedTime.HasValue && now.IsInPeriodOf(timeInfo.StartedTime.Value.Add(timeInfo.RemainingParticipateInterval*0.899), timeInfo.StartedTime.Value.Add(timeInfo.RemainingParticipateInterval)) },
                { ScheduleTimeState.Started,            (timeInfo, now) => timeInfo.StartedTime.HasValue && now.IsInPeriodOf(timeInfo.StartedTime.Value, timeInfo.RemainingParticipateInterval*0.901) },
                { ScheduleTimeState.CanJoin,            (timeInfo, now) => now.IsInPeriodOf(timeInfo.StartTime, timeInfo.EndTime.Subtract(Constants.FLEXIBLE_CANJOIN_THRESHOLD_PERIOD)) },
                { ScheduleTimeState.UpcomingToday,      (timeInfo, now) => timeInfo.StartTime.Date == System.DateTimeOffset.UtcNow.Date },
                { ScheduleTimeState.Tomorrow,           (timeInfo, now) => timeInfo.StartTime.Date == System.DateTimeOffset.UtcNow.Date.AddDays(1) },
                { ScheduleTimeState.InFuture,           (timeInfo, now) => timeInfo.StartTime.IsInFuture() },
                { ScheduleTimeState.Unknown,            (timeInfo, now) => true },
            };
        /// <summary>
        /// Table for homework items. It has no IsEnding, CanJoin or Upcoming phase, and Started
        /// spans the full Duration from StartTime instead of 0.901 of it.
        /// </summary>
        static readonly IDictionary<ScheduleTimeState, System.Func<ISchedulePeriodItem, System.DateTimeOffset, bool>> homeworkItemPeriods
            = new Dictionary<ScheduleTimeState, System.Func<ISchedulePeriodItem, System.DateTimeOffset, bool>>
            {
                { ScheduleTimeState.Invalid,            (timeInfo, now) => timeInfo.IsInvalid() },
                { ScheduleTimeState.Unactual,           (timeInfo, now) => timeInfo.StartTime.IsInPeriodOf(System.DateTimeOffset.MinValue, System.DateTimeOffset.UtcNow.Date.Subtract(Constants.UNACTUAL_PERIOD)) },
                { ScheduleTimeState.WasYesterday,       (timeInfo, now) => now.IsInPeriodOf(timeInfo.EndTime, System.DateTimeOffset.UtcNow.Date.Subtract(Constants.UNACTUAL_PERIOD)) },
                { ScheduleTimeState.HasPassed,          (timeInfo, now) => now.IsInPeriodOf(timeInfo.EndTime, System.DateTimeOffset.UtcNow.Date.AddDays(1)) },
                { ScheduleTimeState.Started,            (timeInfo, now) => now.IsInPeriodOf(timeInfo.StartTime, timeInfo.Duration) },
                { ScheduleTimeState.UpcomingToday,      (timeInfo, now) => timeInfo.StartTime.Date == System.DateTimeOffset.UtcNow.Date },
                { ScheduleTimeState.Tomorrow,           (timeInfo, now) => timeInfo.StartTime.Date == System.DateTimeOffset.UtcNow.Date.AddDays(1) },
                { ScheduleTimeState.InFuture,           (timeInfo, now) => timeInfo.StartTime.IsInFuture() },
                { ScheduleTimeState.Unknown,            (timeInfo, now) => true },
            };
        /// <summary>
        /// Lesson table. Its entries match the homework table entry for entry, so lessons and
        /// homework resolve to the same states for the same times.
        /// </summary>
        static readonly IDictionary<ScheduleTimeState, System.Func<ISchedulePeriodItem, System.DateTimeOffset, bool>> lessonItemPeriods
            = new Dictionary<ScheduleTimeState, System.Func<ISchedulePeriodItem, System.DateTimeOffset, bool>>
            {
                { ScheduleTimeState.Invalid,            (timeInfo, now) => timeInfo.IsInvalid() },
                { ScheduleTimeState.Unactual,           (timeInfo, now) => timeInfo.StartTime.IsInPeriodOf(System.DateTimeOffset.MinValue, System.DateTimeOffset.UtcNow.Date.Subtract(Constants.UNACTUAL_PERIOD)) },
                { ScheduleTimeState.WasYesterday,       (timeInfo, now) => now.IsInPeriodOf(timeInfo.EndTime, System.DateTimeOffset.UtcNow.Date.Subtract(Constants.UNACTUAL_PERIOD)) },
                { ScheduleTimeState.HasPassed,          (timeInfo, now) => now.IsInPeriodOf(timeInfo.EndTime, System.DateTimeOffset.UtcNow.Date.AddDays(1)) },
                { ScheduleTimeState.Started,            (timeInfo, now) => now.IsInPeriodOf(timeInfo.StartTime, timeInfo.Duration) },
                { ScheduleTimeState.UpcomingToday,      (timeInfo, now) => timeInfo.StartTime.Date == System.DateTimeOffset.UtcNow.Date },
                { ScheduleTimeState.Tomorrow,           (timeInfo, now) => timeInfo.StartTime.Date == System.DateTimeOffset.UtcNow.Date.AddDays(1) },
                { ScheduleTimeState.InFuture,           (timeInfo, now) => timeInfo.StartTime.IsInFuture() },
                { ScheduleTimeState.Unknown,            (timeInfo, now) => true },
            };

        #region "Static Methods"
        /// <summary>
        /// Returns the first state in testItemVmPeriods whose predicate holds for the item at now.
        /// Because Unknown always matches, a state from the table is always found.
        /// </summary>
        public static ScheduleTimeState TimeState(this TestItemVm scheduleItem, System.DateTimeOffset now)
        {
            // FirstOrDefault stops at the first match, so predicates after it are not invoked.
            return testItemVmPeriods.FirstOrDefault(p => p.Value.Invoke(scheduleItem, now)).Key;
        }
        /// <summary>
        /// Flexible-start variant that uses flexibleStartScheduleItemPeriods. It accepts any
        /// IFlexibleStartScheduleItem, not only a view model type.
        /// </summary>
        public static ScheduleTimeState TimeState(this IFlexibleStartScheduleItem scheduleItem, System.DateTimeOffset now)
        {
            return flexibleStartScheduleItemPeriods.FirstOrDefault(p => p.Value.Invoke(scheduleItem, now)).Key;
        }
        /// <summary>
        /// Homework variant, resolved against homeworkItemPeriods.
        /// </summary>
        public static ScheduleTimeState TimeState(this HomeworkItemVm scheduleItem, System.DateTimeOffset now)
        {
            return homeworkItemPeriods.FirstOrDefault(p => p.Value.Invoke(scheduleItem, now)).Key;
        }
        /// <summary>
        /// Lesson variant, resolved against lessonItemPeriods.
        /// </summary>
        public static ScheduleTimeState TimeState(this LessonItemVm scheduleItem, System.DateTimeOffset now)
        {
            return lessonItemPeriods.FirstOrDefault(p => p.Value.Invoke(scheduleItem, now)).Key;
        }
        #endregion
    }
}
