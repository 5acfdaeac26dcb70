/*
 * Negates a bool in both directions. Null or any non-bool value counts as false, so both Convert
 * and ConvertBack return true for it.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    public class InvertBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
