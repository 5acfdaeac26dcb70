/*
 * Immutable pair of begin and end DateTimeOffset values with value equality. The With methods
 * return new instances instead of changing this one, and the static fields give shared preset
 * intervals.
 */
using System;

namespace SylaLia.V2.Models
{
    public class DateTimeInterval : IDateInterval, IEquatable<DateTimeInterval>
    {
        public static readonly DateTimeInterval Empty = new DateTimeInterval(DateTimeOffset.MinValue, DateTimeOffset.MinValue);
        public static readonly DateTimeInterval AllTime = new DateTimeInterval(DateTimeOffset.MinValue, DateTimeOffset.MaxValue - TimeSpan.FromSeconds(1));
        /// <summary>
        /// Computed only once, when the type is initialized, from the local date at that moment. It
        /// spans the 24 hours after that midnight.
        /// </summary>
        public static readonly DateTimeInterval FullDay = new DateTimeInterval(DateTimeOffset.Now.Date, DateTimeOffset.Now.Date + TimeSpan.FromDays(1));

        public DateTimeInterval(DateTimeOffset beginTime, DateTimeOffset endTime)
        {
            BeginTime = beginTime;
            EndTime = endTime;
        }

        /// <summary>
        /// Duration() takes the absolute value, so only equal begin and end count as zero length.
        /// The Duration property below keeps the sign, so begin 10:00 and end 09:00 give minus one
        /// hour.
        /// </summary>
        public bool IsZeroLength => (EndTime - BeginTime).Duration() == TimeSpan.Zero;

        public TimeSpan Duration => EndTime - BeginTime;

        public DateTimeOffset BeginTime { get; }
        public DateTimeOffset EndTime { get; }

        public DateTimeInterval WithBeginTime(DateTimeOffset beginTime)
        {
            return new DateTimeInterval(beginTime, EndTime);
        }

        public DateTimeInterval WithEndTime(DateTimeOffset endTime)
        {
            return new DateTimeInterval(BeginTime, endTime);
        }

        /// <summary>
        /// DateTimeOffset == compares instants, so 12:00+02:00 equals 10:00+00:00. GetHashCode
        /// stays consistent with this because DateTimeOffset hashes by its UTC instant.
        /// </summary>
        public bool Equals(DateTimeInterval obj)
        {
            return obj != null &&
                   obj.BeginTime == BeginTime &&
                   obj.EndTime == EndTime;
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(obj, this) || obj is DateTimeInterval interval && Equals(interval);
        }

        public override string ToString()
        {
            return $"{BeginTime} - {EndTime}";
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(BeginTime, EndTime);
        }
    }
}
