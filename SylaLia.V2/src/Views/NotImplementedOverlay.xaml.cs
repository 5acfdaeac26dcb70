/*
 * Overlay view bound to SampleOverlayVm that loads its compiled XAML and, on each activation, adds
 * only an empty disposable to the activation's disposables, which does nothing when disposed.
 */
using System.Reactive.Disposables;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Overlays;
using ReactiveUI;
using ReactiveUI.XamForms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotImplementedOverlay : OverlayView<SampleOverlayVm> {

        public NotImplementedOverlay() {
            InitializeComponent();
            this.WhenActivated(d => {
                
                d.Add(Disposable.Create(() => { }));
            });
        }
    }
}
