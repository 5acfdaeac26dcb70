/*
 * Maps a UserRoleType binding value to an image name through UserRoleTypeEx.GetImageName, and
 * returns null for any other value, including null.
 */
using System;
using System.Globalization;
using Campus.API.V2.RestClient.DTOs;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Special
{
    public class RoleTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is UserRoleType roleType)
            {
            }
            else
            {
                // This keeps values that are not roles away from the image-name lookup below.
                return null;
            }

            return UserRoleTypeEx.GetImageName(roleType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
