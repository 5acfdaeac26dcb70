/*
 * Builds a compiled XAML cell and exposes its named result element through an overridden property.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Questions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextQuestionResultCell 
    {
        public TextQuestionResultCell()
        {
            // Assigns questionResultItemView, so the property returns null if read before this
            // call.
            InitializeComponent();
        }

        public override IChildActivatableView QuestionResultItemView => questionResultItemView;
    }
}
