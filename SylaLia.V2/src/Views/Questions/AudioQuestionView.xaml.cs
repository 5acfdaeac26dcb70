/*
 * A compiled-XAML grid view derived from BaseGrid, with its content defined in markup.
 */
namespace SylaLia.V2.Views.Questions
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AudioQuestionView : SylaLia.V2.Views.Layouts.BaseGrid
    {
        public AudioQuestionView()
        {
            // Builds the markup-defined children; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
