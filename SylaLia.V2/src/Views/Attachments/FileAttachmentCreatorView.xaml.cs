/*
 * Code-behind for a Frame view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Attachments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileAttachmentCreatorView : Frame
    {
        public FileAttachmentCreatorView()
        {
            // Builds the XAML-defined children and named fields; run it before using them.
            InitializeComponent();
        }
    }
}
