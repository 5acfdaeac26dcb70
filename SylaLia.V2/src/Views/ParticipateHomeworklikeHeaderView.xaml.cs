/*
 * Header grid whose content comes from its compiled XAML, loaded when constructed.
 */
namespace SylaLia.V2.Views
{
    using SylaLia.V2.Views.Layouts;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParticipateHomeworklikeHeaderView : BaseGrid
    {
        public  ParticipateHomeworklikeHeaderView()
        {
            // Skipping this leaves the grid empty.
            this.InitializeComponent();
        }
    }
}
