/*
 * Picks an icon for a schedule item view model from its schedule type: the food icon for meals,
 * the video outline icon for lessons and online items, and the campus icon for everything else,
 * including values that are not a ScheduleItemVm.
 */
using System;
using System.Globalization;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.Plugin.IconFont;
using SylaLia.V2.ViewModels;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Special
{
    public class SubtypeToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ScheduleItemVm data)
            {
            }
            else
            {
                return CampusIcon.Campus;
            }

            // The checks run in order, so a type for which Is reports both Meal and Lesson gets
            // the food icon.
            if (data.Type.Is(CommonScheduleType.Meal))
            {
                return CampusIcon.Food;
            }

            if (data.Type.Is(CommonScheduleType.Lesson)
             || data.Type.Is(CommonScheduleType.Online))
            {
                return CampusIcon.VideoOutline;
            }

            return CampusIcon.Campus;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
