using System.Runtime.CompilerServices;
using SylaLia.V2.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WidgetView : Frame
    {
        /// <summary>
        /// Visual tree, tap command and item templates are all declared in WidgetView.xaml.
        /// </summary>
        public WidgetView()
        {
            // Must run first so XAML-named elements exist before any use.
            InitializeComponent();
        }
    }
}
