/*
 * Code-behind for compiled XAML markup; it adds no logic beyond loading it.
 */
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsStyles
    {
        public SettingsStyles()
        {
            // Builds the XAML-defined content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
