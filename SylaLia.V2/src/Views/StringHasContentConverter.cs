/*
 * Yields true when the bound value is a non-empty string, and false for null, empty text or any
 * value that is not a string; ConvertBack returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    public class StringHasContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
