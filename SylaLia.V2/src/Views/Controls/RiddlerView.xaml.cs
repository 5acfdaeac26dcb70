/*
 * Code-behind for a LottieView subclass whose compiled XAML is applied by InitializeComponent each
 * time an instance is constructed.
 */
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RiddlerView : Plugin.Lottie.LottieView
    {
        public RiddlerView()
        {
            InitializeComponent();
        }
    }
}
