/*
 * A Xamarin.Forms overlay tied to CameraOverlayVm that shows its camera view only while the
 * overlay is activated.
 */
using System.Reactive.Disposables;
using SylaLia.V2.Views.Layouts;
using SylaLia.V2.Views.Overlays;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SylaLia.V2.Services.Media.Camera
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraOverlay : OverlayView<CameraOverlayVm>
    {
        public CameraOverlay()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                cameraView.IsVisible = true;
                // ReactiveUI disposes this on deactivation, so the camera view hides again and
                // shows afresh on each later activation.
                d.Add(Disposable.Create(() => cameraView.IsVisible = false));
            });
        }
    }
}
