/*
 * Chooses the secondary text for a schedule item view model: the location for meals, a video-call
 * label for lessons and online items, and the campus label for all other types and for values that
 * are not a ScheduleItemVm.
 */
using System;
using System.Globalization;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.ViewModels;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Special
{
    public class SubtypeToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ScheduleItemVm data)
            {
                if (data.Type.Is(CommonScheduleType.Meal))
                {
                    // A null location becomes an empty string, so meals never fall through to the
                    // campus label.
                    return data.Location ?? "";
                }

                if (data.Type.Is(CommonScheduleType.Lesson))
                {
                    // Only a LessonItemVm exposes Data: a Campus VcsType gives CampusVC, while any
                    // other VcsType or a null Data gives OtherVC; other lesson items get the plain
                    // VC label.
                    if (data is LessonItemVm lesson)
                    {
                        return lesson.Data?.VcsType == VcsType.Campus ? Localize.CampusVC : Localize.OtherVC;
                    }
                    return Localize.VC;
                }

                if (data.Type.Is(CommonScheduleType.Online))
                {
                    return Localize.CampusVC;
                }
            }

            return Localize.Campus;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
