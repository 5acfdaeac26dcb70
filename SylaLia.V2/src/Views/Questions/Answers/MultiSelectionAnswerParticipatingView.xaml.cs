/*
 * Code-behind for a compiled XAML grid that implements IAnswerView and holds no logic of its own.
 */
using SylaLia.V2.Views.Layouts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Questions.Answers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiSelectionAnswerParticipatingView : BaseGrid, IAnswerView
    {
        public MultiSelectionAnswerParticipatingView()
        {
            // Builds the controls declared in the XAML; named elements stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}
