/*
 * Backs a XAML-defined resource dictionary whose markup is compiled at build time instead of
 * parsed at runtime.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommonStyleResources : ResourceDictionary
    {
        public CommonStyleResources()
        {
            // Loads the entries declared in the paired XAML into this dictionary.
            InitializeComponent();
        }
    }
}
