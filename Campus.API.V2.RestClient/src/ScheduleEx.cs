/*
 * Flattens schedule responses into one collection. The event overload copies every category into
 * one array. The interval overload copies only the categories chosen by the flags.
 */
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using System.Collections.Generic;
using static Campus.API.V2.RestClient.DTOs.Schedule.CommonScheduleEventType;

namespace Campus.API.V2.RestClient
{
    public static class ScheduleEx
    {
        public static ScheduleEventData[] AsSingleArray(this ScheduleResponse schedule)
        {
            // Null category arrays count as zero. For example, 2 tests, 3 lessons and 1 homework
            // give length 6, with the lessons at 2-4 and the homework at 5.
            var result = new ScheduleEventData[(schedule.Tests?.Length ?? 0) + (schedule.Lessons?.Length ?? 0) + (schedule.Homeworks?.Length ?? 0)];

            schedule.Tests?.CopyTo(result, 0);
            schedule.Lessons?.CopyTo(result, (schedule.Tests?.Length ?? 0));
            schedule.Homeworks?.CopyTo(result, (schedule.Tests?.Length ?? 0) + (schedule.Lessons?.Length ?? 0));

            return result;
        }

        public static IList<ScheduleIntervalInfo> AsSingleArray(this ScheduleIntervalsResponse schedule, CommonScheduleEventType eventTypes)
        {
            // Undefined selects all categories. The result order here is tests, homeworks,
            // lessons, which differs from the event overload.
            var isUndefined = eventTypes == Undefined;
            var list = new List<ScheduleIntervalInfo>();
            // Null or empty category lists are skipped before the flag check.
            if (schedule.Tests.IsNullOrEmpty() == false)
                if (isUndefined || eventTypes.HasFlag(Test))
                    list.AddRange(schedule.Tests);

            if (schedule.Homeworks.IsNullOrEmpty() == false)
                if (isUndefined || eventTypes.HasFlag(Homework))
                    list.AddRange(schedule.Homeworks);

            if (schedule.Lessons.IsNullOrEmpty() == false)
                if (isUndefined || eventTypes.HasFlag(Lesson))
                    list.AddRange(schedule.Lessons);

            return list;
        }
    }
}
