/*
 * Turns a numeric binding value into a bool by comparing it with the converter parameter, read as
 * an invariant-culture number (0 if missing or unparseable). Over takes precedence over Less, and
 * either one replaces the equality test. Not inverts only the equality result.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    public class DoubleToBoolConverter: IValueConverter
    {
        /// <summary>
        /// Equality is approximate: value 2.995 with parameter 3 gives |−0.005| &lt; 0.01, so true;
        /// 2.98 gives false.
        /// </summary>
        private const double tolerance = 0.01;

        public bool Not { get; set; }
        public bool Over { get; set; }
        public bool Less { get; set; }
        public bool OrEqual { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value yields null rather than false, so a bound bool sees no value.
            if (value == null)
                return null;
            double target = 0;
            if (parameter != null)
                double.TryParse(parameter.ToString(), NumberStyles.Any, NumberFormatInfo.InvariantInfo, out target);
            // Non-double values such as int or string go through ToString and an invariant parse.
            // Failure returns null.
            if (!(value is double num1) && !double.TryParse(value.ToString(), NumberStyles.Any, NumberFormatInfo.InvariantInfo, out num1))
                return null;

            if (Over)
                return OrEqual ? num1 >= target : num1 > target;

            if (Less)
                return OrEqual ? num1 <= target : num1 < target;

            bool result = Math.Abs(num1 - target) < tolerance;

            return Not ? !result : result;
        }

        /// <summary>
        /// One-way only; any write back produces null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
