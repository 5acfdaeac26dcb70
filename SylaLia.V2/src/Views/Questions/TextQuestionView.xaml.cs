/*
 * Code-behind for a compiled-XAML view whose constructor only builds its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Questions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextQuestionView
    {
        public TextQuestionView()
        {
            // Without this call the XAML-defined controls are never created.
            InitializeComponent();
        }
    }
}
