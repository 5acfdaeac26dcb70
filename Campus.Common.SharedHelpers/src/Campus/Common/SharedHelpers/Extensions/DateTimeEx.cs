/*
 * Extension methods that turn Unix-second timestamps into localized relative date text and answer
 * range questions about DateTime and DateTimeOffset values. A long timestamp flows through
 * ToLocalTime into ToNarrativeDateString and ToShortTime, which both format through
 * ToCultureString using the formats and culture from Localize. Most DateTimeOffset predicates
 * first reject any argument equal to its default value, then compare against DateTimeOffset.Now,
 * which is read afresh on every call. The TimeSpan overloads of IsInPeriodOf compare whole Unix
 * seconds, and the DateTime versions of IsInPeriodOf and IsInFutureAfter relabel their inputs as
 * UTC before delegating.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Campus.Common.SharedHelpers.Resources;

namespace Campus.Common.SharedHelpers.Extensions
{
    public static class DateTimeEx
    {
        /// <summary>
        /// Kind is Unspecified, and only ToUnixTimestampMillis uses it; DateTime subtraction
        /// ignores Kind, so the input's clock fields are measured as if they were UTC.
        /// </summary>
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0);

        /// <summary>
        /// Shorthand such as 500.ms() for a half-second TimeSpan.
        /// </summary>
        public static TimeSpan ms(this int milliseconds) => TimeSpan.FromMilliseconds(milliseconds);

        public static string ToNarrativeTimestampString(this long utcLong)
        {
            // utcLong is seconds since the Unix epoch; anything under one day's worth of seconds
            // (86400), including zero and negatives, is reported as N/A rather than formatted.
            if (utcLong < 86400)
            {
                return "N/A";
            }

            var dateString = utcLong.ToNarrativeDateString();
            // The date and clock parts are both taken from local time, so the day word and the
            // time always describe the same local moment.
            var time = utcLong.ToLocalTime().ToShortTime();

            return $"{dateString} {time}";
        }

        public static DateTime ToLocalTime(this long utcLong)
        {
            // Adds the seconds to a UTC-kind epoch so ConvertTime knows the source is UTC and
            // shifts it into the device's local zone.
            var utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(utcLong);
            return TimeZoneInfo.ConvertTime(utcDateTime, TimeZoneInfo.Local);
        }

        public static string ToNarrativeDateString(this long utcLong)
        {
            return utcLong.ToLocalTime().ToNarrativeDateString();
        }

        public static string ToNarrativeDateString(this DateTime date)
        {
            // Checks run against the local current date in the order tomorrow, today, yesterday.
            // Any other date gets day-month text when it falls in the current year, and the short
            // date format otherwise. A null localized word yields an empty string.
            if (date.Date == DateTime.Now.Date.AddDays(1))
            {
                return Localize.Tomorrow ?? "";
            }

            if (date.Date == DateTime.Now.Date)
            {
                return Localize.Today ?? "";
            }

            if (date.Date == DateTime.Now.Date.AddDays(-1))
            {
                return Localize.Yesterday ?? "";
            }

            if (date.Date.Year == DateTime.Now.Date.Year)
            {
                return date.ToCultureString(Localize.DayMonthFormat);
            }

            return date.ToCultureString(Localize.ShortDateFormat);
        }

        public static string ToShortTime(this DateTime date)
        {
            return date.ToCultureString(Localize.ShortTimeFormat);
        }

        public static string ToCultureString(this DateTime date, string format)
        {
            // All formatting uses Localize.Culture rather than the thread culture, so month names
            // and separators follow that culture.
            return date.ToString(format, Localize.Culture);
        }

        /// <summary>
        /// Get difference in month between two dates
        /// </summary>
        public static int GetMonthDiff(this DateTime from, DateTime to)
        {
            // A start on or after the end yields 0.
            if (from >= to)
            {
                return 0;
            }

            // Counts months from year zero, e.g. March 2024 is 2024*12+3 = 24291.
            var monthDiff = (from.Year * 12 + from.Month);

            int diff = (to.Year * 12 + to.Month) - monthDiff;

            // Different months get one more, so 15 Jan to 10 Mar gives 2+1 = 3, counting both end
            // months, while two dates in the same month give 0.
            if (!IsSameMonthAndYear(from, to))
            {
                diff++;
            }

            return diff;
        }

        public static bool IsSameMonthAndYear(this DateTime dateTime, DateTime other)
        {
            // Normalizes both values to the first of their month, so only year and month are
            // compared; day, time and Kind are dropped.
            return new DateTime(dateTime.Year, dateTime.Month, 1) == new DateTime(other.Year, other.Month, 1);
        }

        /// <summary>
        /// DateTimeOffset has passed
        /// </summary>
        public static bool HasPassed(this DateTimeOffset dateTime) => !dateTime.IsDefaultStruct() && dateTime <= DateTimeOffset.Now;

        /// <summary>
        /// DateTimeOffset is in the future
        /// </summary>
        public static bool IsInFuture(this DateTimeOffset dateTime) => !dateTime.IsDefaultStruct() && dateTime > DateTimeOffset.Now;

        /// <summary>
        /// DateTimeOffset is before specified date and in
        /// the future
        /// </summary>
        public static bool IsInPeriodFromNowUpTo(this DateTimeOffset dateTime, DateTimeOffset to)
            => !dateTime.IsDefaultStruct() && !to.IsDefaultStruct() && dateTime.IsInFuture() && dateTime <= to;

        /// <summary>
        /// DateTimeOffset in before specified time span upto from DateTimeOffset.Now and in
        /// the future
        /// </summary>
        public static bool IsInPeriodFromNowUpTo(this DateTimeOffset dateTime, TimeSpan periodAfter)
            => !dateTime.IsDefaultStruct() && !periodAfter.IsDefaultStruct() && dateTime.IsInFuture() && dateTime.IsInPeriodOf(DateTimeOffset.Now, periodAfter);

        /// <summary>
        /// DateTimeOffset is between specified date and has passed
        /// </summary>
        public static bool IsInPeriodFromUntilNow(this DateTimeOffset dateTime, DateTimeOffset from)
            => !dateTime.IsDefaultStruct() && !from.IsDefaultStruct() && dateTime.HasPassed() && dateTime > from;

        /// <summary>
        /// DateTimeOffset is between specified time period and has passed
        /// </summary>
        public static bool IsInPeriodFromUntilNow(this DateTimeOffset dateTime, TimeSpan periodBefore)
            => !dateTime.IsDefaultStruct() && !periodBefore.IsDefaultStruct() && dateTime.HasPassed() && dateTime.IsInPeriodOf(periodBefore, DateTimeOffset.Now);

        /// <summary>
        /// Only the calendar dates are compared, inclusive at both ends, so a time late on the to
        /// date still counts; any default argument makes the result false.
        /// </summary>
        public static bool IsBetweenDates(this DateTime dateTime, DateTime from, DateTime to)
            => !dateTime.IsDefaultStruct() && !from.IsDefaultStruct() && !to.IsDefaultStruct() && dateTime.Date >= from.Date && dateTime.Date <= to.Date;

        /// <summary>
        /// Inclusive at both ends, unlike the three-offset IsInPeriodOf, which excludes from.
        /// </summary>
        public static bool IsBetween(this DateTimeOffset dateTime, DateTimeOffset from, DateTimeOffset to)
            => !dateTime.IsDefaultStruct() && !from.IsDefaultStruct() && !to.IsDefaultStruct() && dateTime >= from && dateTime <= to;

        /// <summary>
        /// DateTimeOffset falls within specified period
        /// </summary>
        public static bool IsInPeriodOf(this DateTimeOffset dateTime, DateTimeOffset from, DateTimeOffset to)
            => !dateTime.IsDefaultStruct() && !from.IsDefaultStruct() && !to.IsDefaultStruct() && dateTime > from && dateTime <= to;

        /// <summary>
        /// DateTimeOffset falls within specified period after
        /// </summary>
        public static bool IsInPeriodOf(this DateTimeOffset dateTime, DateTimeOffset from, TimeSpan periodAfter)
            => !dateTime.IsDefaultStruct() && !from.IsDefaultStruct() && !periodAfter.IsDefaultStruct() && dateTime > from && dateTime.ToUnixTimeSeconds() < from.ToUnixTimeSeconds() + periodAfter.TotalSeconds;

        /// <summary>
        /// DateTimeOffset is in specified period before
        /// </summary>
        public static bool IsInPeriodOf(this DateTimeOffset dateTime, TimeSpan periodBefore, DateTimeOffset to)
            => !dateTime.IsDefaultStruct() && !periodBefore.IsDefaultStruct() && !to.IsDefaultStruct() && dateTime < to && dateTime.ToUnixTimeSeconds() > to.ToUnixTimeSeconds() - periodBefore.TotalSeconds;

        /// <summary>
        /// DateTime falls within specified period after
        /// </summary>
        public static bool IsInPeriodOf(this DateTime dateTime, DateTime from, TimeSpan periodAfter)
        {
            // SpecifyKind relabels without shifting the clock, so both values are read as UTC with
            // zero offset. The DateTimeOffset overload then applies its whole-second window: for
            // example, from 10:00:00 with 30 minutes accepts times after 10:00:00 whose second is
            // before 10:30:00.
            var dateTimeOffset = (DateTimeOffset)DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            var fromDateTimeOffset = (DateTimeOffset)DateTime.SpecifyKind(from, DateTimeKind.Utc);

            return dateTimeOffset.IsInPeriodOf(fromDateTimeOffset, periodAfter);
        }

        public static bool IsInFutureAfter(this DateTime? startTime, long? duration)
        {
            // A missing start or duration means there is no window, so the result is false.
            if (startTime is null || duration is null)
            {
                return false;
            }

            // The start is read as UTC and the duration as seconds. For example, a start of 12:00
            // UTC with 3600 stays true until 13:00 UTC, when the end reaches now and HasPassed
            // turns true.
            return !((DateTimeOffset)DateTime.SpecifyKind(startTime.Value, DateTimeKind.Utc)
                                            .AddSeconds(duration.Value))
                                            .HasPassed();
        }

        /// <summary>
        /// Inclusive at both ends; plain DateTime comparison uses ticks and ignores Kind, and
        /// default values are not rejected here.
        /// </summary>
        public static bool IsBetween(this DateTime dateTime, DateTime start, DateTime end)
            => dateTime >= start && dateTime <= end;

        /// <summary>
        /// The implicit conversion gives Local or Unspecified values the local offset and Utc
        /// values offset zero, then the instants are compared.
        /// </summary>
        public static bool IsBetween(this DateTime dateTime, DateTimeOffset start, DateTimeOffset end)
            => (DateTimeOffset)dateTime >= start && (DateTimeOffset)dateTime <= end;

        /// <summary>
        /// Returns the given instant in milliseconds since Unix epoch.
        /// </summary>
        public static long ToUnixTimestampMillis(this DateTime dateTime) => Convert.ToInt64((dateTime - epoch).TotalMilliseconds);

        /// <summary>
        /// Compares the year, month and day fields as each value carries them in its own offset,
        /// not the UTC instant. Two nulls compare equal; one null does not.
        /// </summary>
        public static bool CompareDate(this DateTimeOffset? val1, DateTimeOffset? val2) => val1?.Year == val2?.Year && val1?.Month == val2?.Month && val1?.Day == val2?.Day;
    }
}
