/*
 * Code-behind for a grid view whose XAML markup is compiled at build time and loaded when
 * constructed.
 */
using SylaLia.V2.Models.Notifications;
using SylaLia.V2.ViewModels.Notifications;
using SylaLia.V2.Views.Layouts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Notifications {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DefaultNotificationContent : BaseGrid {
        public DefaultNotificationContent() {
            // Without this call, the children declared in XAML are never created.
            this.InitializeComponent();
        }
    }
}
