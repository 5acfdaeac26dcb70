/*
 * Code-behind for a compiled XAML overlay whose generic base ties it to the CommentAttachments
 * view model; it adds no logic of its own.
 */
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.Views.Overlays;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.ItemTemplates.Attachments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommentAttachmentsOverlay : OverlayView<ViewModels.Attachments.CommentAttachments>
    {
        public CommentAttachmentsOverlay()
        {
            // Builds the controls declared in the matching XAML, so named elements stay null until
            // this call runs.
            InitializeComponent();
        }
    }
}
