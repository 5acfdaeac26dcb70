/*
 * Code-behind for a content view whose layout comes from compiled XAML, loaded by its constructor.
 */
namespace SylaLia.V2.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListAttachmentItemView : ContentView
    {
        public ListAttachmentItemView()
        {
            // Builds the elements declared in the paired XAML; without it the view stays empty.
            this.InitializeComponent();
        }
    }
}
