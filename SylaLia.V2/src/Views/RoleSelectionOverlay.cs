/*
 * Code-behind for a XAML overlay whose base OverlayView is typed by RoleSelectionVm.
 */
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Overlays;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoleSelectionOverlay : OverlayView<RoleSelectionVm>
    {
        public RoleSelectionOverlay()
        {
            // Loads the compiled XAML; elements named in the markup stay null until this runs.
            InitializeComponent();
        }
    }
}
