/*
 * XAML page code-behind, compiled at build time, deriving from HeaderPage typed with
 * IDataAndStorageVm.
 */
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Layouts;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataAndStoragePage : HeaderPage<IDataAndStorageVm>
    {
        public DataAndStoragePage()
        {
            // Loads the compiled XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
