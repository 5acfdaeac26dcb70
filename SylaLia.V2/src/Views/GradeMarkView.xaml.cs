/*
 * A XAML-compiled view deriving from GradeGrid. Its Invalidate override does no work, and
 * binding-context changes are passed on to the base class.
 */
using SylaLia.V2.Views.Controls;
using Campus.API.V2.RestClient.DTOs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GradeMarkView : GradeGrid
    {
        public GradeMarkView()
        {
            // Loads the compiled XAML markup for this view.
            InitializeComponent();
        }

        protected override void Invalidate()
        {
            
        }

        protected override void OnBindingContextChanged()
        {
            _ = BindingContext;

            base.OnBindingContextChanged();
        }
    }
}
