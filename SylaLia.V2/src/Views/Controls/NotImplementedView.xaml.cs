/*
 * Grid control whose content comes from its build-time compiled XAML.
 */
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotImplementedView : Xamarin.Forms.Grid
    {
        public NotImplementedView()
        {
            // Without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
