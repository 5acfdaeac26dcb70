/*
 * A Grid-based control that satisfies the Lottie animation size interface through a bindable Size
 * property, which defaults to LayoutEx.AnimationsDefaultSize.
 */
using SylaLia.V2.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CombinedLoadingAnimation : Grid, Plugin.Lottie.ILottieAnimationSize
    {
        public CombinedLoadingAnimation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With OneTime as the default binding mode, a bound Size is read only when the binding
        /// context is applied, and later source changes are not pushed.
        /// </summary>
        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create("Size", typeof(double), typeof(CombinedLoadingAnimation), LayoutEx.AnimationsDefaultSize, BindingMode.OneTime, propertyChanged: null);

        public double Size
        {
            get => (double)base.GetValue(SizeProperty);
            set => base.SetValue(SizeProperty, value);
        }
    }
}
