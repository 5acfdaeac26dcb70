/*
 * Code-behind for a grid view whose content is declared in XAML, which is compiled ahead of time.
 */
using SylaLia.V2.Views.Layouts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Questions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextQuestionResultView : BaseGrid
    {
        public TextQuestionResultView()
        {
            // Builds the children declared in the XAML; without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
