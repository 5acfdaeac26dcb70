/*
 * Converts a UserRoleType into its localized role title. Each of the five listed roles maps to its
 * own Localize string. A role value outside those five throws ArgumentOutOfRangeException, while a
 * value that is not a UserRoleType at all, such as null, yields an empty string.
 */
using System;
using System.Globalization;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Resources;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Special
{
    public class RoleTypeToTitleConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is UserRoleType roleType)
            {
                switch (roleType)
                {
                    case UserRoleType.Student:
                        {
                            return Localize.Student;
                        }
                    case UserRoleType.Parent:
                        {
                            return Localize.Parent;
                        }
                    case UserRoleType.Teacher:
                        {
                            return Localize.Teacher;
                        }
                    case UserRoleType.Admin:
                        {
                            return Localize.Admin;
                        }
                    case UserRoleType.SuperAdmin:
                        {
                            return Localize.SuperAdmin;
                        }
                }
                // Reached only by a UserRoleType that matches no case, such as an integer cast to
                // the enum, so an unlisted role throws rather than getting the empty title of the
                // non-role path.
                throw new ArgumentOutOfRangeException($"Unknown user role");
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
