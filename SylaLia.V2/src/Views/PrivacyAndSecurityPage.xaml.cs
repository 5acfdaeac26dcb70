/*
 * Code-behind for a compiled XAML page that derives from HeaderPage, typed by
 * IPrivacyAndSecurityVm.
 */
using SylaLia.V2.ViewModels;

using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyAndSecurityPage : HeaderPage<IPrivacyAndSecurityVm>
    {
        public PrivacyAndSecurityPage()
        {
            // Loads the page's XAML-declared elements, which must happen before any code uses
            // them.
            InitializeComponent();
        }
    }
}
