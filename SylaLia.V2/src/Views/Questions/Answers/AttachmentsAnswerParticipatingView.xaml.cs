/*
 * Code-behind for a compiled XAML answer view of participating attachments; its constructor only
 * loads the markup, and it implements IAnswerView.
 */
using SylaLia.V2.ViewModels.Questions.Answers;
using SylaLia.V2.Views.Layouts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Questions.Answers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachmentsAnswerParticipatingView : BaseGrid, IAnswerView
    {
        public AttachmentsAnswerParticipatingView()
        {
            InitializeComponent();
        }
    }
}
