/*
 * Code-behind for a LottieView subclass whose markup is compiled ahead of time and loaded by
 * InitializeComponent in the constructor.
 */
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ElectricianView : Plugin.Lottie.LottieView
    {
        public ElectricianView()
        {
            InitializeComponent();
        }
    }
}
