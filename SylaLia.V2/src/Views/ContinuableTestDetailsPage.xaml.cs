/*
 * Loads the page's XAML layout and, through ReactiveUI activation, arranges for DeactivateFabs to
 * run whenever the page is deactivated.
 */
using SylaLia.V2.Views.Fabs;
using ReactiveUI;
using System.Reactive.Disposables;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContinuableTestDetailsPage : HeaderPage<SylaLia.V2.ViewModels.ContinuableTestDetailsVm>
    {
        public ContinuableTestDetailsPage()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // Disposables registered here are disposed on deactivation, so wrapping
                // DeactivateFabs delays its call until then, once for each activation.
                d(Disposable.Create(DeactivateFabs));
            });
        }
    }
}
