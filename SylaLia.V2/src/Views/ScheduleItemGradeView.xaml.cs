/*
 * Code-behind for a XAML-compiled grid view whose only logic loads its markup-defined layout when
 * constructed.
 */
using SylaLia.V2.Views.Controls;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Layouts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleItemGradeView : BaseGrid
    {
        public ScheduleItemGradeView()
        {
            // Builds the elements declared in the XAML; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}
