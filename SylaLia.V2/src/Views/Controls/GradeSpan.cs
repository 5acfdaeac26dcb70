using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Campus.API.V2.RestClient.DTOs;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public class GradeSpan : Span
    {
        private Color progressColor;

        public static readonly BindableProperty ProgressColorsProperty =
            BindableProperty.Create("ProgressColors", typeof(GradeItemColor[]), typeof(GradeSpan), default(GradeItemColor[]),
                propertyChanged: OnPropertyChanged, defaultBindingMode: BindingMode.OneTime);

        public GradeItemColor[] ProgressColors
        {
            get => GetValue(ProgressColorsProperty) as GradeItemColor[];
            // The setter validates and sorts, but setting the bindable property directly, for
            // example through a binding, skips ConfirmItems, so the lookup below sorts the stops
            // itself.
            set => SetValue(ProgressColorsProperty, ConfirmItems(value));
        }

        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create("Progress", typeof(double), typeof(GradeSpan), 0d,
                BindingMode.OneWay, propertyChanged: OnPropertyChanged);

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public Color ProgressCurrentColor
        {
            get => this.progressColor;
            private set
            {
                this.progressColor = value;
                OnPropertyChanged();
            }
        }

        private static void OnPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is GradeSpan span))
            {
                return;
            }

            // Runs for both Progress and ProgressColors changes, so the colour and the "P0" text
            // (0.856 shows as "86%") stay in step whichever is set first.
            span.ProgressCurrentColor = span.GetCurrentColor();
            span.TextColor = span.ProgressCurrentColor;
            span.Text = string.Format("{0:P0}", span.Progress);
        }

        private Color GetCurrentColor()
        {
            var arr = ProgressColors;
            var currentProgress = Progress;

            if (arr == null || arr.Length == 0)
            {
                return Color.Black;
            }

            arr = arr.OrderBy(a => a.Progress).ToArray();

            // Last stop at or below Progress and first stop at or above it; the interpolation
            // relies on the stops being sorted ascending.
            var min = arr.Where(a => a.Progress <= currentProgress).LastOrDefault();
            var max = arr.Where(a => a.Progress >= currentProgress).FirstOrDefault();
            // The names are crossed on purpose: the range runs from the upper stop to the lower
            // one, and the value maps to 0 at the upper stop and 1 at the lower.
            var minGradeItem = max ?? min;

            // Above the top stop or below the bottom stop only one side exists, so both ends take
            // the same item and the equal-progress branch returns its colour unclamped.
            var maxGradeItem = min ?? max;

            // Also catches Progress landing exactly on a stop, which would otherwise divide by
            // zero in ConvertRangeValue.
            if (maxGradeItem.Progress == minGradeItem.Progress)
            {
                return maxGradeItem.Color;
            }

            // Example: stops 0.5 and 0.8, Progress 0.6 gives t = (0.6 - 0.8) / (0.5 - 0.8) = 0.67,
            // closer to the 0.5 stop's colour.
            return CalculateColor(
                ConvertRangeValue(currentProgress, minGradeItem.Progress, maxGradeItem.Progress, 0, 1),
                minGradeItem.Color,
                maxGradeItem.Color);
        }

        /// <summary>
        /// Returns a color calculated with linear interpolation.
        /// </summary>
        /// <param name="t">This value represents where between the 2 colors Start Color and End Color the method is going to
        /// return the new color (returned color). For example, as t approaches 1, returned color will end up to be closer to
        /// End Color. Must be from 0 to 1.</param>
        /// <param name="fromColor">Start Color</param>
        /// <param name="toColor">End Color</param>
        private static Color CalculateColor(double t, Color fromColor, Color toColor)
        {
            var rbga = fromColor.R + t * (toColor.R - fromColor.R); //in terms of red
            var gbga = fromColor.G + t * (toColor.G - fromColor.G); //green
            var bbga = fromColor.B + t * (toColor.B - fromColor.B); //blue
            var abga = fromColor.A + t * (toColor.A - fromColor.A); //alpha

            return Color.FromRgba(rbga, gbga, bbga, abga);
        }

        /// <summary>
        /// It's the same concept as fitting a data set in a bigger scale. For example, we have 2 scales. One ranged that
        /// goes from 0 to 100 and another one that goes from 0 to 1,000. Now, a value in the scale ranged form 0 to 100
        /// makes the same representation in the other scale if we just have "scale it" using "Rule of three".
        /// So, this is basically what this method is going to do, returned converted value from one scale to another.
        /// </summary>
        private static double ConvertRangeValue(double oldValue, double oldMin, double oldMax, double min, double max)
        {
            return min + (max - min) * ((oldValue - oldMin) / (oldMax - oldMin));
        }

        /// <summary>
        /// Makes sure the items are correct and can be handled by our logic. It's going to throw an exception in case something is wrong with the items.
        /// Returns a list sorted by progress as well.
        /// </summary>
        private GradeItemColor[] ConfirmItems(GradeItemColor[] colors)
        {
            if (colors == null || colors.Length == 0)
                throw new ArgumentException("GradeSpan does not support an empty array ProgressColors");

            // Distinct uses the item's equality; only if GradeItemColor compares by Progress does
            // this reject repeated thresholds.
            if (colors.Distinct().Count() != colors.Length)
                throw new ArgumentException("GradeSpan does not support an array ProgressColors with duplicate Progress");

            // A single stop is moved to 0 so that every non-negative Progress resolves to it; this
            // changes the caller's item.
            if (colors.Length == 1)
            {
                colors[0].Progress = 0;
            }

            return colors.OrderBy(a => a.Progress).ToArray();
        }

        public static readonly BindableProperty GradeTypesProgressColorsProperty =
            BindableProperty.Create("GradeTypesProgressColors", typeof(GradeTypesColors[]), typeof(GradeSpan), default(GradeTypesColors[]),
                propertyChanged: OnGradeTypesProgressColorsChanged, defaultBindingMode: BindingMode.OneTime);

        public GradeTypesColors[] GradeTypesProgressColors
        {
            get => (GradeTypesColors[])GetValue(GradeTypesProgressColorsProperty);
            set => SetValue(GradeTypesProgressColorsProperty, value);
        }

        private static void OnGradeTypesProgressColorsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var grade = (GradeSpan)bindable;
            var gradeTypesProgressColors = (GradeTypesColors[])newValue;
            if (!grade.SetProgressColors(gradeTypesProgressColors, grade.GradeType)
                && !grade.SetProgressColors(gradeTypesProgressColors))
            {
                // Throws when the table has no usable entry for the current GradeType and none for
                // GradeType.Unknown, which this handler falls back to, or when that entry has no colours.
                throw new ArgumentException("GradeSpan GradeTypesProgressColors not contains Unknown value");
            }
        }


        public static readonly BindableProperty GradeTypeProperty =
            BindableProperty.Create("GradeType", typeof(GradeType), typeof(GradeSpan), GradeType.Unknown,
                BindingMode.OneTime, propertyChanged: OnGradeTypeChanged);

        public GradeType GradeType
        {
            get => (GradeType)GetValue(GradeTypeProperty);
            set => SetValue(GradeTypeProperty, value);
        }
        private static void OnGradeTypeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var grade = (GradeSpan)bindable;
            // Looks the type up in the already set GradeTypesProgressColors; a missing type leaves
            // ProgressColors as it was.
            grade.SetProgressColors(null, (GradeType)newValue);
        }

        private bool SetProgressColors(GradeTypesColors[] colors = null, GradeType type = GradeType.Unknown)
        {
            var gradeItemColor = GetGradeItemColor(colors, type);
            if (gradeItemColor == null || gradeItemColor.Length == 0)
            {
                return false;
            }

            ProgressColors = gradeItemColor;
            return true;
        }

        private GradeItemColor[] GetGradeItemColor(GradeTypesColors[] colors = null, GradeType type = GradeType.Unknown)
        {
            // A non-empty argument wins over the bound GradeTypesProgressColors; the first entry
            // of a matching type is used.
            return (colors != null && colors.Length != 0 ? colors : GradeTypesProgressColors)?.FirstOrDefault(a => a.Type == type)?.Colors;
        }
    }
}
