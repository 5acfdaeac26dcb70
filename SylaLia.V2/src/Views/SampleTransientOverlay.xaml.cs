/*
 * Code-behind for a XAML-compiled overlay view typed to SampleTransientOverlayVm; it loads its
 * markup and registers a ReactiveUI activation block.
 */
using System.Reactive.Disposables;
using SylaLia.V2.Views.Sample;
using SylaLia.V2.Views.Overlays;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SampleTransientOverlay : OverlayView<SampleTransientOverlayVm>
    {
        public SampleTransientOverlay()
        {
            InitializeComponent();

            // ReactiveUI runs this block on each activation and disposes everything added to d
            // when the view deactivates.
            this.WhenActivated(d =>
            {
                d.Add(Disposable.Create(() => { }));
            });
        }
    }
}
