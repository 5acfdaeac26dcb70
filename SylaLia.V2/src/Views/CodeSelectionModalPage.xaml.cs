/*
 * Code-behind for a XAML page typed to CodeSelectionVm through BasePage and marked IModalPage,
 * with its markup compiled at build time.
 */
using DryIoc;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SylaLia.V2.ViewModels;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Campus.Common.SharedHelpers.Resources;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CodeSelectionModalPage : BasePage<CodeSelectionVm>, IModalPage
    {
        public CodeSelectionModalPage()
        {
            // Builds the controls declared in the XAML, so named elements are usable only after
            // this call.
            InitializeComponent();
        }
    }
}
