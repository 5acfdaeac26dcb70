/*
 * Code-behind for a Xamarin.Forms page typed to LessonDetailsVm, whose constructor builds the
 * compiled XAML and then registers an empty ReactiveUI activation block.
 */
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Layouts;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LessonDetailsPage : HeaderPage<LessonDetailsVm>
    {
        public LessonDetailsPage()
        {
            // Loads the XAML-defined elements first, so anything the activation block later
            // touches already exists.
            InitializeComponent();
            // ReactiveUI disposes whatever is added to disposables when the page deactivates.
            this.WhenActivated(disposables =>
            {
            });
        }
    }
}
