/*
 * Code-behind for a grid view whose XAML is compiled at build time and which can serve as an
 * IAnswerView.
 */
using SylaLia.V2.ViewModels.Questions.Answers;
namespace SylaLia.V2.Views.Questions.Answers
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ChoicesAnswerResultView : SylaLia.V2.Views.Layouts.BaseGrid, IAnswerView
    {
        public ChoicesAnswerResultView()
        {

            // InitializeComponent builds the elements declared in the paired XAML; without this
            // call the grid stays empty.
            InitializeComponent();

        }
    }
}
