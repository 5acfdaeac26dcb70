/*
 * Code-behind for a grid view whose content is defined in compiled XAML.
 */
namespace SylaLia.V2.Views.Questions.Answers
{
    using SylaLia.V2.Views.Layouts;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachmentsAnswerResultView : BaseGrid
    {
        public AttachmentsAnswerResultView()
        {
            // Builds the view's elements from the XAML; the constructor adds nothing else.
            this.InitializeComponent();
        }
    }
}
