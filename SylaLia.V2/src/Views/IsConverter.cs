/*
 * Gives true when the value equals ConverterParameter by object.Equals. Two nulls give true, and
 * values of different types, such as an enum and a string, give false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    public class IsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
