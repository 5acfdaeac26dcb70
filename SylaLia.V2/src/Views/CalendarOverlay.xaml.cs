/*
 * Code-behind for a compiled XAML calendar overlay, typed to CalendarOverlayVm through the generic
 * OverlayView base.
 */
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Overlays;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarOverlay : OverlayView<CalendarOverlayVm>
    {
        public CalendarOverlay()
        {
            // Builds the controls declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
