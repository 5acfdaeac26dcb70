/*
 * Page code-behind built on HeaderPage with HomeVm as its type argument; the constructor loads the
 * page's compiled XAML layout.
 */
using SylaLia.V2.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : HeaderPage<HomeVm>
    {
        public HomePage()
        {
            // Builds the controls declared in the page's XAML; without this call the page shows
            // nothing.
            InitializeComponent();

        }

    }
}
