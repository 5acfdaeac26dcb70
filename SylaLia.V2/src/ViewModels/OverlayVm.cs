using SylaLia.V2.Views.Overlays;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Resources;
using Serilog;
using SkiaSharp;
using DynamicData.Kernel;

namespace SylaLia.V2.ViewModels
{
    /// <summary>
    /// Helpers for wiring signals that hide an overlay.
    /// </summary>
    public static class OverlayEx
    {
        /// <summary>
        /// Hides the with.
        /// </summary>
        /// <param name="overlayVm">The overlay vm.</param>
        /// <param name="source">The source.</param>
        public static IDisposable HideWith(this BaseOverlayVm overlayVm, params IObservable<Unit>[] source)
        {
            // Any of the merged sources fires HideCommand; the returned subscription must be
            // disposed to stop it.
            var observable = source.Merge();

            // InvokeCommand respects CanExecute, so signals that arrive while the command cannot
            // run are dropped.
            return observable.InvokeCommand(overlayVm, vm => vm.HideCommand);
        }
    }

    /// <summary>
    /// Base for overlays whose visibility is driven by OverlayState.
    /// </summary>
    public abstract class BaseOverlayVm : BaseVm
    {
        protected BaseOverlayVm()
        {
            // WhenAnyValue emits the current state on subscription, then each change.
            StateObservable = this
                .WhenAnyValue(x => x.OverlayState);

            // Emits once each time the state becomes Hiding.
            HidingSignal = StateObservable
                .Where(x => x == OverlayState.Hiding)
                .ToSignal();
        }

        /// <summary>
        /// Gets the hide command.
        /// </summary>
        /// <value>
        /// The hide command.
        /// </value>
        public ReactiveCommand<Unit, Unit> HideCommand { get; }

        /// <summary>
        /// Gets the hiding signal.
        /// </summary>
        /// <value>
        /// The hiding signal.
        /// </value>
        public IObservable<Unit> HidingSignal { get; }

        /// <summary>
        /// Gets the state observable.
        /// </summary>
        /// <value>
        /// The state observable.
        /// </value>
        public IObservable<OverlayState> StateObservable { get; }

        /// <summary>
        /// Gets the state of the overlay.
        /// </summary>
        /// <value>
        /// The state of the overlay.
        /// </value>
        [ObservableAsProperty]
        public OverlayState OverlayState { get; }
    }

    /// <summary>
    /// Overlay whose closing is delegated to an action supplied by its creator.
    /// </summary>
    public abstract class HideActionOverlayVm : BaseOverlayVm
    {
        private readonly Func<Task> hideAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="HideActionOverlayVm"/> class.
        /// </summary>
        /// <param name="hideAction">The hide action.</param>
        protected HideActionOverlayVm(Func<Task> hideAction)
        {
            // Not checked for null; Hide() needs a non-null action.
            this.hideAction = hideAction;
        }

        protected Task Hide() => hideAction();
    }



    /// <summary>
    /// Dialog with confirm and cancel titles that hides itself when confirm is executed.
    /// </summary>
    public class ConfirmOverlayVm : BaseOverlayVm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfirmOverlayVm"/> class.
        /// </summary>
        public ConfirmOverlayVm()
        {
            ConfirmButtonTitle = Localize.Confirm;
            CancelButtonTitle = Localize.Cancel;

            // Does no work itself; callers observe its executions to act on confirm.
            ConfirmCommand = ReactiveCommand.Create(() => { });

            // The hide wiring exists only while the view model is activated and is removed on
            // deactivation.
            this.WhenActivated(d =>
            {
                this.HideWith(ConfirmCommand)
                    .DisposeWith(d);
            });
        }

        /// <summary>
        /// Gets the confirm command.
        /// </summary>
        /// <value>
        /// The confirm command.
        /// </value>
        public ReactiveCommand<Unit, Unit> ConfirmCommand { get; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        [Reactive]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [Reactive]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the confirm button title.
        /// </summary>
        /// <value>
        /// The confirm button title.
        /// </value>
        [Reactive]
        public string ConfirmButtonTitle { get; set; }

        /// <summary>
        /// Gets or sets the cancel button title.
        /// </summary>
        /// <value>
        /// The cancel button title.
        /// </value>
        [Reactive]
        public string CancelButtonTitle { get; set; }
    }
}
