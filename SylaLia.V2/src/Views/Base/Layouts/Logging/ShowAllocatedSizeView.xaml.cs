/*
 * Code-behind for a XAML content view compiled ahead of time; its constructor only loads the
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Base.Layouts.Logging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowAllocatedSizeView : ContentView
    {
        public ShowAllocatedSizeView()
        {
            InitializeComponent();
        }
    }
}
