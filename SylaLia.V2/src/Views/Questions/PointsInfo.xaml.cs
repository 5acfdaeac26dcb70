/*
 * Code-behind for a grid-based view whose layout comes from XAML compiled at build time.
 */
using SylaLia.V2.ViewModels.Questions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Questions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PointsInfo : Layouts.BaseGrid
    {
        public PointsInfo()
        {
            // Builds the XAML-declared children; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
