/*
 * Compiled-XAML page that reads an application color resource whenever it appears.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestResPage : ContentPage
    {
        public TestResPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
           // Throws if the key is missing or the resource isn't a Color.
           var color = (Color)Application.Current.Resources["BackgroundColor2"];
        }

    }
}
