/*
 * Sample overlay whose command opens SampleOverlayVm on top of it and whose button title changes
 * every second.
 */
using System;
using System.Reactive.Linq;
using SylaLia.V2.Services.OverlayPresenter;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels
{
    public class SampleTopOverlayVm : BaseOverlayVm
    {
        public SampleTopOverlayVm(IOverlayPresenter overlayPresenter)
        {
            SampleCommand = ReactiveCommand.CreateFromTask(async () =>
                {
                    await overlayPresenter.Show<SampleOverlayVm>();
                });

            // The count is formatted with N2, so the fourth tick shows title3.00; larger counts
            // get culture group separators.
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
