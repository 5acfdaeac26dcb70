/*
 * Code-behind for a compiled XAML resource dictionary; without the InitializeComponent call in its
 * constructor, none of the markup's resources would be loaded.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Styles.Theme
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightThemeColorsResources : ResourceDictionary
    {
        public LightThemeColorsResources()
        {
            InitializeComponent();
        }
    }
}
