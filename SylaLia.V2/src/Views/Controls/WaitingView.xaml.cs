/*
 * Code-behind for a waiting control built on BaseGrid, with its layout declared in XAML and
 * compiled at build time.
 */
using SylaLia.V2.Views.Layouts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Campus.Common.SharedHelpers.Resources;

namespace SylaLia.V2.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitingView : BaseGrid
    {
        public WaitingView()
        {
            // Loads the paired XAML so its declared elements exist once construction ends.
            InitializeComponent();
        }
    }
}
