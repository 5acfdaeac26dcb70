/*
 * Formats the start and end of a schedule period item as a localized interval string, with one
 * format for spans of at least a full day and another for shorter ones; any other value becomes
 * "?".
 */
using System;
using System.Globalization;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Models.Schedule;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Special
{
    public class ScheduleTimeIntervalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case ISchedulePeriodItem item:
                {
                    // TimeSpan.Days counts whole days only: 09:00 to 17:00 on one day gives 0 and
                    // takes the short format, while Monday 09:00 to Tuesday 10:00 gives 1. The
                    // third argument here is the end time when StartTime.HasPassed() is true and
                    // the start time otherwise.
                    if ((item.EndTime - item.StartTime).Days > 0)
                        return string.Format(Localize.ScheduleMultiDaysIntervalFormat,
                                             item.StartTime.LocalDateTime,
                                             item.EndTime.LocalDateTime,
                                             item.StartTime.HasPassed()
                                                 ? item.EndTime.LocalDateTime
                                                 : item.StartTime.LocalDateTime);
                    // The short format gets the start's narrative date string and then the start
                    // and end times, so the format string decides how each is shown.
                    return string.Format(Localize.ScheduleIntervalFormat,
                                         item.StartTime.LocalDateTime.ToNarrativeDateString(), item.StartTime.LocalDateTime,
                                         item.EndTime.LocalDateTime);
                }

                default:
                    return "?";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
