/*
 * Gives a localized caption for a schedule item's subtype, from either an IScheduleItem or a
 * ScheduleType. Both paths reduce the Common type to a subtype before localizing it, and any other
 * value yields "UNKNOWN".
 */
using System;
using System.Globalization;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Models.Schedule;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Special
{
    public class SubtypeToCaptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IScheduleItem data)
            {
                return data.Type.Common.ToSubType().Localized(false);
            }

            // The item views bind the item's Type itself.
            if (value is ScheduleType type)
            {
                return type.Common.ToSubType().Localized(false);
            }

            // This literal is returned as is, without going through Localize.
            return "UNKNOWN";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
