/*
 * Code-behind for a grid-based view whose content comes from its paired XAML, compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Questions.Answers {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextAnswerResultView : Layouts.BaseGrid {
        public TextAnswerResultView() {
            // Builds the XAML content; named elements stay unset until this runs.
            InitializeComponent();
        }

    }
}
