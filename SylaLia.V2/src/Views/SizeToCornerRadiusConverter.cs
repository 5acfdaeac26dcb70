/*
 * Halves a size to get a corner radius that makes a square view round, for example 40 gives 20.
 * The value must be a boxed double. A size of zero or less returns the int 0 instead of a double.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    public class SizeToCornerRadiusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((double) value <= 0)
            {
                return 0;
            }
            
            return (double)value / 2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
