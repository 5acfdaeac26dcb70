/*
 * Code-behind for a LottieView subclass; the constructor only calls InitializeComponent, so all
 * settings come from its compiled XAML.
 */
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RollyPollyClassView : Plugin.Lottie.LottieView
    {
        public RollyPollyClassView()
        {
            InitializeComponent();
        }
    }
}
