/*
 * Sample page whose commands push the AverageGradesListVm page, show or hide SampleOverlayVm, and
 * flip three floating-button flags. A ticking counter drives its button title. It shows
 * navigation, overlay and toggle bindings without holding any data of its own.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using SylaLia.V2.Services;
using SylaLia.V2.Services.OverlayPresenter;
using SylaLia.V2.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels
{
    public class SampleVm : BaseVm
    {
        public SampleVm(IOverlayPresenter overlayPresenter)
        {
            SampleCommand = ReactiveCommand.Create(() =>
            {
                // Pushes a new AverageGradesListVm page onto the navigation stack.
                NavigationService.Navigate<AverageGradesListVm>(NavigationRequest<AverageGradesListVm>
                    .Push());
            });

            ShowOverlayCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await overlayPresenter.Show<SampleOverlayVm>();
            });

            HideOverlayCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // Hides the SampleOverlayVm that was shown from this page.
                await overlayPresenter.Hide<SampleOverlayVm, SampleVm>();
            });

            // Each toggle inverts its flag; because the flags are reactive, bound views update on
            // every press.
            ToggleLeftFabItemCommand = ReactiveCommand.Create(() => { LeftItemActivation = !this.LeftItemActivation;});
            
            ToggleRightFabItemCommand = ReactiveCommand.Create(() => { RightItemActivation = !this.RightItemActivation; });

            ToggleMultiFabCommand = ReactiveCommand.Create(() => { MultiFabActivation = !this.MultiFabActivation; });
            
            // Sets the button title every second on the main thread, starting at title0.00.
            Observable.Interval(TimeSpan.FromSeconds(1))
                .Select(l => $"title{l:N2}")
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(s => { SampleButtonTitle = s; });
            // The activation and deactivation handlers do nothing.
            Activator.Activated.Subscribe(_ => { });
            Activator.Deactivated.Subscribe(_ => { });
        }

        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> SampleCommand { get; }
        
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> HideOverlayCommand { get; }
        
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ShowOverlayCommand { get; }

        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ToggleLeftFabItemCommand { get; }
         
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ToggleRightFabItemCommand { get; }
         
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ToggleMultiFabCommand { get; }
        
        /// <summary>
        /// Whether the multi-action floating button is expanded; false until first toggled.
        /// </summary>
        [Reactive] public bool MultiFabActivation { get; set; }
        
        [Reactive] public bool LeftItemActivation { get; set; }
        
        [Reactive] public bool RightItemActivation { get; set; }
        
        [Reactive] public string SampleButtonTitle { get; set; }
    }
}
