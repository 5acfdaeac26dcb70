/*
 * Code-behind for a BaseGrid view whose contents are declared in its build-time-compiled XAML.
 */
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.Views.Layouts;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Questions;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ImageQuestionView : BaseGrid
{
    public ImageQuestionView()
    {
        // Builds the XAML-declared children, which exist only after this call.
        InitializeComponent();
    }
}
