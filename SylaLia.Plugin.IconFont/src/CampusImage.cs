/*
 * An Image that draws a CampusIcon through its own IconCampusSource. Changes to Icon or Color are
 * copied into that source. Changes to Size update the width and height requests. Measurement
 * always reports a square of side Size.
 */
using Xamarin.Forms;

namespace SylaLia.Plugin.IconFont
{
    public class CampusImage : Xamarin.Forms.Image
    {
        #region Bindable properties

        /// <summary>
        /// Icon and Color share OnIconChanged, so a change to either pushes both current values to
        /// the source.
        /// </summary>
        public static readonly BindableProperty IconProperty =
                    BindableProperty.Create(nameof(Icon),
                                            typeof(CampusIcon),
                                            typeof(CampusImage),
                                            CampusIcon.FileFilled, Xamarin.Forms.BindingMode.OneTime, null, OnIconChanged);

        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color),
                                                                                     typeof(Color),
                                                                                     typeof(CampusImage),
                                                                                     Color.Black, BindingMode.OneWay, null, OnIconChanged);
        /// <summary>
        /// Defaults to 24. Changes to Size flow through OnSizeChanged into WidthRequest and
        /// HeightRequest.
        /// </summary>
        public static readonly BindableProperty SizeProperty = BindableProperty.Create(nameof(Size),
                                                                                       typeof(double),
                                                                                       typeof(CampusImage),
                                                                                       24.0, Xamarin.Forms.BindingMode.OneTime, null, OnSizeChanged);
        #endregion Bindable properties

        /// <summary>
        /// The single source assigned to Source. The callbacks change its properties instead of
        /// replacing Source.
        /// </summary>
        private readonly IconCampusSource _source;
        public CampusImage()
        {
            // Assigned in the constructor so that later Icon or Color callbacks have a source to
            // update.
            Source = _source = new IconCampusSource();
            // Size still holds its default here, so the requests start at 24 by 24.
            WidthRequest = HeightRequest = Size;
        }

        public CampusIcon Icon
        {
            get => (CampusIcon)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public double Size
        {
            get => (double)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        private static void OnIconChanged(BindableObject bindable, object oldVal, object newVal)
        {
            if (!(bindable is CampusImage instance))
            {
                return;
            }
            // Color and Icon are both copied on every call, so the source always holds the current
            // pair.
            instance._source.Color = instance.Color;
            instance._source.Icon = instance.Icon;
        }

        private static void OnSizeChanged(BindableObject bindable, object oldVal, object newVal)
        {
            if (!(bindable is CampusImage instance))
            {
                return;
            }
            instance.WidthRequest = instance.HeightRequest = instance.Size;
        }

        /// <summary>
        /// Both constraints are ignored. Size 24 gives a 24 by 24 request and the same minimum.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var size = Size;
            var minimum = new Size(size, size);
            return new SizeRequest(minimum, minimum);
        }
    }
}
