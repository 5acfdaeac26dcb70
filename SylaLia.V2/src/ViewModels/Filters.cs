/*
 * Holds the criteria for filtering a schedule as a value type, and fluent extensions build changed
 * copies of it. Equality and hashing compare the two id arrays by reference, so two filters match
 * only when they share the same array instances.
 */
using System;
using System.Linq;
using SylaLia.V2.Models;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers;

namespace SylaLia.V2.ViewModels
{
    public struct ScheduleFilter: IEquatable<ScheduleFilter>
    {
        public CommonScheduleType Type { get; set; }
        public Guid[] SubjectIds { get; set; }
        public Guid[] TeacherIds { get; set; }
        public DateTimeInterval Interval { get; set; }
        public FilterTimeState State { get; set; }

        /// <summary>
        /// Two Default values compare equal because Array.Empty returns one cached array per
        /// element type and both intervals are null; default(ScheduleFilter) has null arrays
        /// instead.
        /// </summary>
        public static ScheduleFilter Default =>
            new ScheduleFilter
            {
                Type = default(CommonScheduleType),
                SubjectIds = Array.Empty<Guid>(),
                TeacherIds = Array.Empty<Guid>(),
                Interval = null,
                State = FilterTimeState.None,
            };

        public bool Equals(ScheduleFilter other)
        {
            return
                Type == other.Type &&
                Equals(SubjectIds, other.SubjectIds) &&
                Equals(TeacherIds, other.TeacherIds) &&
                Equals(Interval, other.Interval) &&
                State == other.State;
        }

        public override bool Equals(object obj)
        {
            return obj is ScheduleFilter other && Equals(other);
        }

        /// <summary>
        /// Hashes the array references, which agrees with the reference comparison in Equals.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine((int) Type, SubjectIds, TeacherIds, Interval, (int) State);
    }

    public static class ScheduleFilterEx
    {
        /// <summary>
        /// The struct is passed by value, so the change lands only on the returned copy and the
        /// caller's filter stays as it was.
        /// </summary>
        public static ScheduleFilter WithSubtype(this ScheduleFilter filter, CommonScheduleType type)
        {
            filter.Type = type;
            return filter;
        }

        public static ScheduleFilter WithSubjectId(this ScheduleFilter filter, Guid subjectId)
        {
            // Makes a new array on each call, so the source filter keeps its list and never equals
            // the result; a null SubjectIds, as in default(ScheduleFilter), makes Append throw.
            filter.SubjectIds = filter.SubjectIds.Append(subjectId).ToArray();
            return filter;
        }

        public static ScheduleFilter WithTimeState(this ScheduleFilter filter, FilterTimeState filterTimeState)
        {
            filter.State = filterTimeState;
            return filter;
        }

        public static ScheduleFilter WithInterval(this ScheduleFilter filter, DateTimeInterval filterInterval)
        {
            filter.Interval = filterInterval;
            return filter;
        }
    }
}
