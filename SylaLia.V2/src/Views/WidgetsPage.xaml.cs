/*
 * Code-behind for a XAML page built on HeaderPage with WidgetsVm as its type argument, with XAML
 * compiled at build time.
 */
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WidgetsPage : HeaderPage<WidgetsVm>
    {
        public WidgetsPage()
        {
            // Builds the page from its XAML; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
