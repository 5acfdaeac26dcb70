/*
 * Code-behind for a XAML-compiled overlay view, typed on FinishTestOverlayVm through its generic
 * OverlayView base, with no logic beyond loading its markup.
 */
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Views.Layouts;
using SylaLia.V2.Views.Overlays;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SylaLia.V2.ViewModels;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinishTestOverlay : OverlayView<FinishTestOverlayVm>
    {
        public FinishTestOverlay()
        {
            // Builds the compiled XAML content; named elements from the markup are null until this
            // call runs.
            InitializeComponent();
        }
    }
}
