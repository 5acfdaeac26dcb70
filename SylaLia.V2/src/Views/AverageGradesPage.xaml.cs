/*
 * Code-behind for a build-time-compiled XAML page whose generic base page takes
 * AverageGradesListVm.
 */
using SylaLia.V2.ViewModels;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AverageGradesPage : HeaderPage<AverageGradesListVm>
    {
        public AverageGradesPage()
        {
            // Builds the controls declared in the matching XAML file.
            InitializeComponent();
        }
    }
}
