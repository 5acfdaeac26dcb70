/*
 * Code-behind for a page whose XAML is compiled at build time, with EditProfileVm as HeaderPage's
 * type argument.
 */
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class EditProfilePage : HeaderPage<ViewModels.EditProfileVm>
    {
        public EditProfilePage()
        {
            // Builds the XAML-declared elements, so named controls are unset until this runs.
            InitializeComponent();
        }
    }
}
