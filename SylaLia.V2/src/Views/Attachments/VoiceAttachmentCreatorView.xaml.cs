/*
 * Code-behind for a Frame whose layout is defined in XAML, compiled ahead of time.
 */
using SylaLia.V2.ViewModels.Attachments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Attachments
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class VoiceAttachmentCreatorView : Frame
    {
        public VoiceAttachmentCreatorView()
        {
            // Builds the XAML content; named elements from the markup stay null until this runs.
            InitializeComponent();
        }
    }
}
