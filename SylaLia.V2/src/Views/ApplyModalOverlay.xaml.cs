/*
 * Code-behind for a compiled XAML overlay view typed to ApplyModalOverlayVm and implementing
 * IModalPage.
 */
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Overlays;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplyModalOverlay : OverlayView<ApplyModalOverlayVm>, IModalPage
    {
        public ApplyModalOverlay()
        {
            // Builds the XAML-defined layout; named elements from the markup stay null until this
            // runs.
            this.InitializeComponent();
        }
    }
}
