/*
 * Overlay view whose generic type argument is the question result view model; its layout is
 * compiled from the paired XAML, and construction only loads that markup.
 */
using SylaLia.V2.ViewModels.Questions;
using SylaLia.V2.ViewModels.Questions.Answers;
using SylaLia.V2.ViewModels.Questions.Results;
using SylaLia.V2.Views.Controls;
using SylaLia.V2.Views.Layouts;
using SylaLia.V2.Views.Overlays;
using SylaLia.V2.Views.Questions;
using SylaLia.V2.Views.Questions.Answers;
using Campus.Common.SharedHelpers.Resources;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.ItemTemplates.Attachments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionResultOverlay : OverlayView<QuestionResultOverlayVm>
    {
        public QuestionResultOverlay()
        {
            // Builds the controls declared in the paired XAML; without this call the overlay shows
            // nothing.
            InitializeComponent();
        }
    }
}
