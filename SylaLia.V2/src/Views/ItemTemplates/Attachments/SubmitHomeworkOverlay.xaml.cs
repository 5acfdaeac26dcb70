using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Overlays;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.ItemTemplates.Attachments;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SubmitHomeworkOverlay : OverlayView<SubmitHomeworkOverlayVm>
{
    /// <summary>
    /// Bound to SubmitHomeworkOverlayVm; the XAML binds SubmitAttachments once, Comment two-way and SubmitCommand.
    /// </summary>
    public SubmitHomeworkOverlay()
    {
        // Builds the bottom-sheet layout declared in SubmitHomeworkOverlay.xaml.
        InitializeComponent();
    }
}
