/*
 * Notifications overlay view: each time it is activated, it scrolls its list view, with animation,
 * to the last item of the view model's Source.
 */
using System.Linq;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Views.Overlays;
using SylaLia.V2.ViewModels.Notifications;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsOverlay : OverlayView<NotificationsOverlayVm>
    {
        /// <summary>
        /// Cell height is 100, minus one on iOS, so iOS cells measure 99.
        /// </summary>
        public static readonly int NotificationCellHeight = (int)(100 + (DeviceInfo.Platform == DevicePlatform.iOS ? -1 : 0));

        public const double NotificationContentHeight = 92;
        public const double NotificationsSpacing = 8;

        public NotificationsOverlay()
        {
            InitializeComponent();
            this.WhenActivated(d =>
            {
                // The null-conditional chain with == true treats a null view model or a null
                // Source as false, so no scroll is attempted then.
                if (ViewModel?.Source?.NotNullAndAny() == true)
                    ListView.ScrollTo(ViewModel.Source.LastOrDefault(), ScrollToPosition.End, true);
            });
        }
    }
}
