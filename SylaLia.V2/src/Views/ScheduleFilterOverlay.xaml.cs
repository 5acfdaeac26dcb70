/*
 * Slides the overlay's calendar and single-select panels in and out in response to requests from
 * the view model's SlideInteraction. Once the view is activated and a non-default view model is
 * present, a handler moves the panel matching the requested FilterPageMode to x = 0, or moves both
 * panels to LayoutEx.Width for any other mode.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Overlays;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleFilterOverlay : OverlayView<ScheduleFilterOverlayVm>
    {
        public ScheduleFilterOverlay()
        {
            InitializeComponent();
            
            // Everything registered here is added to d, so the subscription and handlers are
            // disposed when the view deactivates.
            this.WhenActivated(d =>
            {
                this.WhenAnyValue(x => x.ViewModel)
                    .Where(x => !DefaultEx.IsDefault(x))
                    .Select(vm => vm.SlideInteraction)
                    .Subscribe(interaction => {
                        // A handler is registered for each non-default view model the view
                        // receives.
                        interaction.RegisterHandler(context => {
                            switch (context.Input)
                            {
                                case FilterPageMode.Calendar:
                                    CalendarView.TranslateTo(0, 0, 250);
                                    break;
                                case FilterPageMode.List:
                                    SingleSelectView.TranslateTo(0, 0, 250);
                                    break;
                                default:
                                {
                                    // Any mode other than Calendar or List moves both panels
                                    // horizontally to LayoutEx.Width.
                                    CalendarView.TranslateTo(LayoutEx.Width, 0, 250);
                                    SingleSelectView.TranslateTo(LayoutEx.Width, 0, 250);
                                    break;
                                }
                            }
                            // The output is set right away because TranslateTo is not awaited, so
                            // the caller continues while the 250 ms animation is still running.
                            context.SetOutput(Unit.Default);
                        }).DisposeWith(d);
                    })
                    .DisposeWith(d);
            });
        }
    }
}
