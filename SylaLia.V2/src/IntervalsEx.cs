using System;
using System.Collections.Generic;
using System.Linq;
using SylaLia.V2.Models;
using DynamicData.Kernel;

namespace SylaLia.V2
{
    /// <summary>
    /// Schedule arithmetic on DateTimeInterval lists. Intervals that only touch at an end count as
    /// intersecting, because the comparison in IsIntersects is inclusive.
    /// </summary>
    public static class IntervalsEx
    {
        /// Исключает из списка временных промежутков временные промежутки из другого списка
        /// Например, исключает из расписания пар, события, дедлайны и т.д
        public static IList<DateTimeInterval> Exclude(this IEnumerable<DateTimeInterval> intervals, IEnumerable<DateTimeInterval> intervalsToExclude) =>
            intervalsToExclude.Aggregate(intervals, (current, i) => current.Exclude(i)).FullJoin();

        /// Исключает из списка временных промежутков определенный промежуток
        /// Например, исключает из расписания пар, событие начало и конец которого известны
        public static IEnumerable<DateTimeInterval> Exclude(this IEnumerable<DateTimeInterval> intervals, DateTimeInterval intervalToExclude)
        {
            // Builds a new list, so the input sequence is read once and never modified.
            List<DateTimeInterval> output = new List<DateTimeInterval>();

            foreach (var interval in intervals)
            {
                // An interval that only touches intervalToExclude also gets here. For example,
                // 8:00–10:00 against 10:00–12:00 gives back 8:00–10:00 through the first branch.
                if (interval.IsIntersects(intervalToExclude))
                {
                    // если period.BeginTime меньше intervalToExclude.BeginTime
                    // и конец period.EndTime находится внутри intervalToExclude, то этот временной интервал не включается в расписание
                    if (interval.BeginTime < intervalToExclude.BeginTime && interval.EndTime >= intervalToExclude.BeginTime)
                    {
                        // Keeps the part before the excluded interval. For example, 9:00–12:00
                        // minus 10:00–11:00 gives 9:00–10:00 here.
                        output.Add(new DateTimeInterval(interval.BeginTime, intervalToExclude.BeginTime));
                    }

                    // если period.EndTime больше intervalToExclude.EndTime,
                    // и начало period.BeginTime находится внутри event, то этот временной интервал не включается в расписание
                    if (interval.EndTime > intervalToExclude.EndTime && interval.BeginTime <= intervalToExclude.EndTime)
                    {
                        // Keeps the part after the excluded interval. In the same example this
                        // gives 11:00–12:00. An interval lying wholly inside intervalToExclude
                        // meets neither branch and is dropped.
                        output.Add(new DateTimeInterval(intervalToExclude.EndTime, interval.EndTime));
                    }
                }
                else
                {
                    output.Add(interval);
                }
            }

            return output;
        }

        /// Проверяет, включается ли один временной интервал в другой (интервал включается в другой, также если они равны)
        public static bool Includes(this DateTimeInterval interval, DateTimeInterval part) => interval.Includes(part.BeginTime, part.EndTime);

        /// Проверяет, включается ли один временной интервал в другой (интервал включается в другой, также если они равны)
        public static bool Includes(this DateTimeInterval interval, DateTimeOffset partBeginTime, DateTimeOffset partEndTime) => interval.BeginTime <= partBeginTime && interval.EndTime >= partEndTime;

        /// Объединяет временные промежутки, в которых есть пересечения
        public static List<DateTimeInterval> FullJoin(this IEnumerable<DateTimeInterval> periods)
        {
            var timeInterval = periods.AsList();
            var joined = new List<DateTimeInterval>();

            foreach (var period in timeInterval)
            {
                // Intervals equal to DateTimeInterval.Empty are skipped and never reach the
                // result.
                if (period.Equals(DateTimeInterval.Empty))
                {
                    continue;
                }

                var intersections = joined.Where(x => x.IsIntersects(period)).ToList();

                if (intersections.Count == 0)
                {
                    joined.Add(period);
                    continue;
                }

                // The current period and every joined interval it intersects collapse into one
                // interval, from the earliest begin to the latest end.
                var merged = intersections.Aggregate(period, (current, el) => el.Merge(current));
                
                foreach (var intersection in intersections)
                {
                    joined.Remove(intersection);
                }

                joined.Add(merged);
            }

            // A pass that merged anything runs again on its own output. Passes repeat until
            // nothing merges or fewer than two intervals remain.
            if (joined.Count != timeInterval.Count)
            {
                if (joined.Count >= 2)
                {
                    return FullJoin(joined);
                }
            }

            return joined;
        }

        public static bool IsIntersects(this DateTimeInterval x, DateTimeInterval y) => x.IsIntersects(y.BeginTime, y.EndTime);

        /// <summary>
        /// Two intervals intersect when the later begin is not after the earlier end. Equal ends
        /// count, so 8–10 and 10–12 intersect.
        /// </summary>
        public static bool IsIntersects(this DateTimeInterval x, DateTimeOffset yBeginTime, DateTimeOffset yEndTime) => x.BeginTime.Max(yBeginTime) <= x.EndTime.Min(yEndTime);

        private static DateTimeInterval Merge(this IDateInterval period1, IDateInterval period2) => new DateTimeInterval(period1.BeginTime.Min(period2.BeginTime), period1.EndTime.Max(period2.EndTime));

        private static DateTimeOffset Min(this DateTimeOffset dt1, DateTimeOffset dt2) => dt1 < dt2 ? dt1 : dt2;

        private static DateTimeOffset Max(this DateTimeOffset dt1, DateTimeOffset dt2) => dt1 > dt2 ? dt1 : dt2;
    }
}
