/*
 * Code-behind for a LottieView subclass; its constructor applies the compiled XAML markup through
 * InitializeComponent before the view is used.
 */
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PulsePointView : Plugin.Lottie.LottieView
    {
        public PulsePointView()
        {
            InitializeComponent();
        }
    }
}
