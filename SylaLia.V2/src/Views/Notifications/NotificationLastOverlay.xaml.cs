/*
 * Code-behind for an overlay view typed to NotificationLastOverlayVm, with its markup compiled at
 * build time.
 */
using SylaLia.V2.ViewModels.Notifications;
using SylaLia.V2.Views.Layouts;
using SylaLia.V2.Views.Overlays;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationLastOverlay : OverlayView<NotificationLastOverlayVm>
    {
        public NotificationLastOverlay()
        {
            // Builds the element tree from the XAML; named elements stay unset until this runs.
            InitializeComponent();
        }
    }
}
