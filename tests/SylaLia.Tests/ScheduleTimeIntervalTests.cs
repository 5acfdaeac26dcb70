/*
 * Pins the time label that the schedule interval converter gives an event card. It feeds the
 * converter a fake item whose start and end getters return chosen times and whose other members
 * return defaults. The current culture is switched to invariant and restored in finally, so the
 * date format and the month and day names do not depend on the machine.
 */
using System;
using System.Globalization;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Views.Special;
using Xunit;
using static SylaLia.Tests.PhoneSession;

namespace SylaLia.Tests
{
    /// <summary>An event card's time label.</summary>
    public class ScheduleTimeIntervalTests
    {
        [Fact]
        public void OneDayShowsItsDayStartAndEndAndSeveralDaysTheStartOrOnceStartedTheEnd()
        {
            string Text(DateTime start, DateTime end) => (string)new ScheduleTimeIntervalConverter().Convert(
                Fake<ISchedulePeriodItem>.Of((m, _) => m.Name switch
                {
                    "get_StartTime" => new DateTimeOffset(start),
                    "get_EndTime" => new DateTimeOffset(end),
                    _ => Fake<object>.Default(m),
                }), typeof(string), null, CultureInfo.InvariantCulture);

            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // A day of another year is named by its date.
                Assert.Equal("03/05/2020, 09:00 - 09:45", Text(new DateTime(2020, 3, 5, 9, 0, 0), new DateTime(2020, 3, 5, 9, 45, 0)));
                // A span of several days that has already started shows the day and time it ends.
                Assert.Equal("12 Mar, Thursday 18:00", Text(new DateTime(2020, 3, 5, 9, 0, 0), new DateTime(2020, 3, 12, 18, 0, 0)));
                // The same span lying wholly in the future shows the day and time it begins.
                Assert.Equal("05 Mar, Thursday 09:00", Text(new DateTime(2099, 3, 5, 9, 0, 0), new DateTime(2099, 3, 12, 18, 0, 0)));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
