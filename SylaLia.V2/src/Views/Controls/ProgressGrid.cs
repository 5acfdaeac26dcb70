/*
 * Provides an abstract Grid whose current color follows Progress along a set of color stops. A
 * change to either ProgressColors or Progress runs one static callback. That callback interpolates
 * ProgressCurrentColor between the stops on each side of Progress and then calls Invalidate so a
 * subclass can redraw. Values set through the ProgressColors setter are validated and sorted
 * first.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public abstract class ProgressGrid : Grid
    {
        public GradeItemColor[] ProgressColors
        {
            get => GetValue(ProgressColorsProperty) as GradeItemColor[];
            // Only this setter validates and sorts the stops. A value set through
            // ProgressColorsProperty or a binding is stored as given, so the lookup below sorts the
            // stops by Progress itself.
            set => SetValue(ProgressColorsProperty, ConfirmItems(value));
        }

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        /// <summary>
        /// ProgressCurrentColor is a plain field, not a bindable property; its setter raises
        /// PropertyChanged itself so bindings to it still update.
        /// </summary>
        private Color progressColor;

        public Color ProgressCurrentColor
        {
            get => progressColor;
            protected set
            {
                progressColor = value;
                OnPropertyChanged(nameof(ProgressCurrentColor));
            }
        }

        /// <summary>
        /// Called after every ProgressColors or Progress change, once ProgressCurrentColor already
        /// holds the new color.
        /// </summary>
        protected abstract void Invalidate();

        public static readonly BindableProperty ProgressColorsProperty =
        BindableProperty.Create(nameof(ProgressColors), typeof(GradeItemColor[]),
                                typeof(ProgressGrid), default(GradeItemColor[]),
                                BindingMode.OneWay, null, OnPropertyChanged);

        public static readonly BindableProperty ProgressProperty =
        BindableProperty.Create(nameof(Progress), typeof(double),
                                typeof(ProgressGrid), 0.0,
                                BindingMode.OneWay, null, OnPropertyChanged);

        /// <summary>
        /// Shared by both properties; it recomputes from the current values and does not use
        /// oldValue or newValue.
        /// </summary>
        private static void OnPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var progressGrid = bindable as ProgressGrid;
            progressGrid.ProgressCurrentColor = GetCurrentColor(progressGrid.ProgressColors, progressGrid.Progress);
            progressGrid.Invalidate();
        }

        private static Color GetCurrentColor(GradeItemColor[] colors, double progress)
        {
            // No stops, including the null default, yields black.
            if (colors == null || colors.Length == 0)
            {
                return Color.Black;
            }

            // Sorting makes LastOrDefault and FirstOrDefault pick the nearest stop below and above
            // progress.
            colors = colors.OrderBy(a => a.Progress).ToArray();

            var fromInfo = colors.Where(a => a.Progress <= progress)?.LastOrDefault();
            var toInfo = colors.Where(a => a.Progress >= progress)?.FirstOrDefault();

            // The pair is crossed: from is the stop at or above progress and to is the one at or
            // below. For example, with stops 0 (A) and 1 (B) at progress 0.25, from is 1 and to is
            // 0, so t = (0.25−1)/(0−1) = 0.75 and the color is B + 0.75·(A−B), a quarter of the
            // way from A to B.
            var from = toInfo ?? fromInfo;
            var to = fromInfo ?? toInfo;

            // Equal ends cover an exact hit on a stop and progress beyond either end, where one
            // side is null and both fall on the end stop; this also keeps ConvertRangeValue from
            // dividing by zero.
            if (to.Progress == from.Progress)
            {
                return to.Color;
            }

            return CalculateColor(
            ConvertRangeValue(progress, from.Progress, to.Progress, 0, 1),
            from.Color, to.Color);
        }

        /// <summary>
        /// Linear blend per channel including alpha: t = 0 gives fromColor and t = 1 gives toColor.
        /// </summary>
        private static Color CalculateColor(double t, Color fromColor, Color toColor)
        {
            return Color.FromRgba((fromColor.R + t * (toColor.R - fromColor.R)),
                                  (fromColor.G + t * (toColor.G - fromColor.G)),
                                  (fromColor.B + t * (toColor.B - fromColor.B)),
                                  (fromColor.A + t * (toColor.A - fromColor.A)));
        }

        /// <summary>
        /// Maps oldValue linearly from [oldMin, oldMax] to [Min, Max]; callers must keep oldMin and
        /// oldMax apart.
        /// </summary>
        private static double ConvertRangeValue(double oldValue, double oldMin, double oldMax, double Min, double Max)
        {
            return Min + (Max - Min) * ((oldValue - oldMin) / (oldMax - oldMin));
        }

        private static GradeItemColor[] ConfirmItems(GradeItemColor[] colors)
        {
            if (colors == null || colors.Length == 0)
                throw new ArgumentException($"{nameof(ProgressGrid)} does not support an empty array {nameof(ProgressColors)}");

            // Duplicates are found through Distinct, which uses GradeItemColor's own equality.
            if (colors.Distinct().Count() != colors.Length)
                throw new ArgumentException($"{nameof(ProgressGrid)} does not support an array {nameof(ProgressColors)} with duplicate {nameof(GradeItemColor.Progress)}");

            // A lone stop is moved to Progress 0 by writing into the caller's array element.
            if (colors.Length == 1)
                colors[0].Progress = 0;

            // Returns a new sorted array and leaves the order of the caller's array as it was.
            return colors.OrderBy(a => a.Progress).ToArray();
        }
    }
}
