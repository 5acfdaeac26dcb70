/*
 * Code-behind for a Frame-based view whose XAML markup is compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DefaultCourseGradeItemView : Frame
    {
        public DefaultCourseGradeItemView()
        {
            // Builds the XAML-declared content; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}
