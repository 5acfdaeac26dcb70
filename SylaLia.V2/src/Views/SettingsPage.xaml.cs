/*
 * Code-behind for the settings page; it derives from HeaderPage with SettingsVm as the type
 * argument and only loads its compiled XAML.
 */
using Microsoft.Extensions.Logging;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using SylaLia.V2.ViewModels;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class SettingsPage : HeaderPage<SettingsVm>
    {
        public SettingsPage()
        {
            // Builds the controls declared in the XAML, so it must run before any named element is
            // used.
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // Runs only the base page's appearing logic.
            base.OnAppearing();
        }
    }
}
