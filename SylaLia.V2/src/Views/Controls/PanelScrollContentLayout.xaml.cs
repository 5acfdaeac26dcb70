/*
 * Gives PanelLayout this control's XAML-defined content container and compensation grid.
 */
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class PanelScrollContentLayout : PanelLayout
    {
        public PanelScrollContentLayout()
        {
            InitializeComponent();
            // InitializeComponent assigns scrollCompensationGrid, so this must follow it; earlier,
            // the field is still null.
            BottomCompensationGridWireUp = scrollCompensationGrid;
        }
        
        protected override ContentView ContentContainer => contentContainer;
    }
}
