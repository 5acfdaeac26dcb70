/*
 * XAML-compiled resource dictionary whose constructor fills itself from its paired markup.
 */
using SylaLia.V2.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Styles.Theme
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightThemeResources : ResourceDictionary
    {
        public LightThemeResources()
        {
            // Loads the markup-declared resources; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
