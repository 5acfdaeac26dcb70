/*
 * Code-behind for a LottieView subclass; construction loads the compiled XAML through
 * InitializeComponent and adds no logic of its own.
 */
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RollyPollyView : Plugin.Lottie.LottieView
    {
        public RollyPollyView()
        {
            InitializeComponent();
        }
    }
}
