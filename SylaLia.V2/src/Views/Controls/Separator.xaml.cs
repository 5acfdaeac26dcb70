/*
 * Code-behind for Divider, a ContentView whose layout comes from compiled XAML loaded by
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Divider : ContentView
    {
        public Divider()
        {
            InitializeComponent();
        }
    }
}
