/*
 * Sample overlay whose command opens HomeMenuOverlayVm through the overlay presenter and whose
 * button title changes every second.
 */
using System;
using System.Reactive.Linq;
using SylaLia.V2.Services.OverlayPresenter;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels
{
    public class SampleOverlayVm : BaseOverlayVm
    {
        public SampleOverlayVm(IOverlayPresenter overlayPresenter)
        {
            SampleCommand = ReactiveCommand.CreateFromTask(async () =>
                {
                    await overlayPresenter.Show<HomeMenuOverlayVm>();
                });

            // Counts seconds from construction and shows the count in N2 format on the main
            // thread, for example title3.00.
            Observable.Interval(TimeSpan.FromSeconds(1))
                .Select(l => $"title{l:N2}")
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(s => { SampleButtonTitle = s; });
            // The activation and deactivation handlers do nothing.
            Activator.Activated.Subscribe(_ => { });
            Activator.Deactivated.Subscribe(_ => { });
        }

        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> SampleCommand { get; }

        [Reactive] public string SampleButtonTitle { get; set; }
    }
}
