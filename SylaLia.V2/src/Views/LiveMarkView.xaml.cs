/*
 * Code-behind for a Grid whose child views come from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveMarkView : Grid
    {
        public LiveMarkView()
        {
            // Named XAML elements are null until this call builds them.
            InitializeComponent();
        }
    }
}
