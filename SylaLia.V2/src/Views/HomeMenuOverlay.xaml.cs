/*
 * Code-behind for an overlay view typed by HomeMenuOverlayVm, whose constructor only loads its
 * XAML.
 */
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Overlays;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class HomeMenuOverlay : OverlayView<HomeMenuOverlayVm>
{
    public HomeMenuOverlay()
    {
        InitializeComponent();
    }
}
