/*
 * Holds the title, description and apply-button text for a confirmation overlay, with a no-op
 * ApplyCommand that is passed to the base overlay's HideWith while the view is active.
 */
using System.Reactive;
using System.Reactive.Disposables;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using static Campus.Common.SharedHelpers.Resources.Localize;

namespace SylaLia.V2.ViewModels
{
    public class ApplyModalOverlayVm : BaseOverlayVm
    {
        public ApplyModalOverlayVm()
        {
            ApplyButtonTitle = Confirm;
            // The activation callback runs only after construction, so ApplyCommand (assigned
            // below) is already set when HideWith receives it.
            this.WhenActivated(d =>
                this.HideWith(ApplyCommand)
                    .DisposeWith(d));

            ApplyCommand = ReactiveCommand.Create(() => { });
        }

        public ReactiveCommand<Unit, Unit> ApplyCommand { get; }

        [Reactive]
        public string Title { get; set; }

        [Reactive]
        public string Description { get; set; }

        [Reactive]
        public string ApplyButtonTitle { get; set; }
    }
}
