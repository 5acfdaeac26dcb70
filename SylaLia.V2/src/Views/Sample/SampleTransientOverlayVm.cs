/*
 * Overlay view model with no behaviour of its own: it subscribes empty handlers to its activation
 * and deactivation signals, and its Dispose does nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Overlays;
using ReactiveUI;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Sample
{
    public class SampleTransientOverlayVm : BaseOverlayVm, IDisposable
    {
        public SampleTransientOverlayVm()
        {
            Activator.Activated.Subscribe(_ => { });
            Activator.Deactivated.Subscribe(_ => { });
        }

        public void Dispose()
        {
        }
    }
}
