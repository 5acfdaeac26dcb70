/*
 * Turns a Gender binding value into its localized label: Male and Female each get their own
 * Localize string, and every other value gets Localize.OtherGender, including any non-Gender
 * value.
 */
using System;
using System.Globalization;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Resources;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Special
{
    public class GenderConverterToString : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type check also rejects null, so a null binding falls through to the final
            // return instead of failing on the cast below.
            if (value is Gender)
            {
                var genderType = (Gender)value;
                switch (genderType)
                {
                    case Gender.Male:
                        {
                            return Localize.Male;
                        }
                    case Gender.Female:
                        {
                            return Localize.Female;
                        }
                    default:
                        {
                            return Localize.OtherGender;
                        }
                }
            }

            return Localize.OtherGender;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
