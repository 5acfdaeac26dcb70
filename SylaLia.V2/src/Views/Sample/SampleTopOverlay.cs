/*
 * Overlay view bound to SampleTopOverlayVm whose layout comes from its XAML, compiled at build
 * time; the constructor only loads that markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Overlays;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Sample
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SampleTopOverlay : OverlayView<SampleTopOverlayVm>
    {
        public SampleTopOverlay()
        {
            InitializeComponent();
        }
    }
}
