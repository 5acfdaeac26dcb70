/*
 * Code-behind for a compiled XAML view derived from Layouts.BaseGrid, whose constructor only
 * builds the markup's controls.
 */
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Services;
using SylaLia.V2.ViewModels.Questions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Questions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageQuestionResultView : Layouts.BaseGrid
    {
        public ImageQuestionResultView()
        {
            // Named XAML elements exist only after this call.
            InitializeComponent();
        }
    }
}
