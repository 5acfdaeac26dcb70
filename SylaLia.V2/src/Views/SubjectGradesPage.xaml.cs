/*
 * Code-behind for a XAML page built on HeaderPage with SubjectGradesVm as its view model.
 */
using SylaLia.Plugin.IconFont;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Fabs;
using SylaLia.V2.Views.Layouts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubjectGradesPage : HeaderPage<SubjectGradesVm>
    {
        public SubjectGradesPage()
        {
            // Builds the controls declared in the XAML; named elements stay null until this call.
            InitializeComponent();
        }
    }
}
