/*
 * Resource dictionary whose entries come from its paired, compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GradesStyles : ResourceDictionary
    {
        public GradesStyles()
        {
            // Loads the XAML-declared resources; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
