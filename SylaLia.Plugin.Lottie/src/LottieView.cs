/*
 * Shared Forms element for Lottie animations: Source names the animation and is checked when
 * assigned, and the platform renderer uses IsAnimating together with visibility and enabled state
 * to drive playback.
 */
using Xamarin.Forms;
using Xamarin.Essentials;

namespace SylaLia.Plugin.Lottie
{
    /// <summary>
    /// Marking Source as content lets XAML place a source directly inside the view element.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public abstract class LottieView : View, ILottieAnimationSize
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(LottieSource), typeof(LottieView), default(LottieSource),
                defaultBindingMode: BindingMode.OneTime, validateValue: (bindable, value) =>
            {
                // Bad sources throw here instead of returning false, so callers get the specific
                // message; ushort dimensions can only fail the check at zero.
                if (value is LottieSource source)
                {
                    if (string.IsNullOrWhiteSpace(source.Value))
                        throw ExceptionHelper.EmptySourceValue;

                    if (source.Width <= 0 || source.Height <= 0)
                        throw ExceptionHelper.InvalidWidthOrHeight;

                    return true;
                }
                // Null clears the source; any other type fails validation.
                return value == null;
            });

        /// <summary>
        /// Read-only wrapper; assignment goes through SourceProperty, for example from XAML.
        /// </summary>
        public LottieSource Source => (LottieSource)GetValue(SourceProperty);

        /// <summary>
        /// Defaults to true so an animation starts playing as soon as it loads.
        /// </summary>
        public static readonly BindableProperty IsAnimatingProperty =
            BindableProperty.Create(nameof(IsAnimating), typeof(bool), typeof(LottieView), true,
                defaultBindingMode: BindingMode.TwoWay);

        public bool IsAnimating => (bool)GetValue(IsAnimatingProperty);

        /// <summary>
        /// Registered under a literal name; nothing in this class acts on it.
        /// </summary>
        public static readonly BindableProperty RatioProperty =
            BindableProperty.Create("Ratio", typeof(double), typeof(LottieView), 1.0,
                defaultBindingMode: BindingMode.OneTime);

        public double Ratio { get => (double)GetValue(RatioProperty); set => SetValue(RatioProperty, value); }

        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create(nameof(Size), typeof(double), typeof(LottieView), 512.0,
                defaultBindingMode: BindingMode.OneTime);

        public double Size
        {
            get => (double)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }
        /// <summary>
        /// Read once, when the class is first initialized.
        /// </summary>
        private static readonly double density = DeviceDisplay.MainDisplayInfo.Density;
    }
}
