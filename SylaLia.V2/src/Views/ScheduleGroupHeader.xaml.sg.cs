/*
 * A Label subclass whose compiled XAML markup supplies its settings when it is constructed.
 */
namespace SylaLia.V2.Views {
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ScheduleGroupHeader : global::Xamarin.Forms.Label {
        public ScheduleGroupHeader() {
            // Applies the XAML-declared properties; without this call the label keeps its default
            // settings.
            InitializeComponent();
        }
    }
}
