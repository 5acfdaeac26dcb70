/*
 * Compiled XAML cell showing an image question's result, exposing its inner item view to the base
 * cell.
 */
using SylaLia.V2.ViewModels.Questions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Questions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageQuestionResultCell : QuestionResultCell
    {
        public ImageQuestionResultCell()
        {
            // Builds the XAML tree, which assigns the questionResultItemView field that the
            // override below returns.
            InitializeComponent();
        }

        public override IChildActivatableView QuestionResultItemView => questionResultItemView;
    }
}
