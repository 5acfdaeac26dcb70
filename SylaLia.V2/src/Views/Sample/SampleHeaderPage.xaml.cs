/*
 * Loads the page from compiled XAML and registers a ReactiveUI activation block whose disposable
 * is released when the page deactivates.
 */
using SylaLia.V2.ViewModels;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Sample
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SampleHeaderPage
    {
        public SampleHeaderPage()
        {
            InitializeComponent();
            // ReactiveUI runs this block on each activation and disposes everything added to
            // lifetime on the matching deactivation.
            this.WhenActivated(lifetime =>
            {
                lifetime.Add(System.Reactive.Disposables.Disposable
                    .Create(() =>
                    {

                    }));
            });
        }
    }
}
