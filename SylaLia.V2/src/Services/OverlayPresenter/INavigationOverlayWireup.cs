/*
 * Looks up the overlay holder tied to a given holder view model type, or the topmost one.
 */
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Overlays;

namespace SylaLia.V2.Services.OverlayPresenter
{
    public interface INavigationOverlayWireup
    {
        IOverlayHolder OverlayHolder<THolderVm>() where THolderVm : class, IBaseVm;
        IOverlayHolder TopOverlayHolder();
    }
}
