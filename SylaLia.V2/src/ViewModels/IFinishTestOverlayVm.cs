/*
 * Overlay view model offering a single command to finish a test.
 */
using System.Reactive;
using ReactiveUI;

namespace SylaLia.V2.ViewModels
{
    public interface IFinishTestOverlayVm : IBaseVm
    {
        ReactiveCommand<Unit, Unit> FinishByUserCommand { get; }
    }
}
