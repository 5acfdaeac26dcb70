/*
 * Overlay hosting contract: a holder shows overlays, reopens an existing overlay by view model
 * type, hides one or all of them, and clears its stack, while requests pair a presentation type
 * with an asynchronous view model factory.
 */
using System;
using System.Threading.Tasks;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Overlays;

namespace SylaLia.V2.Services.OverlayPresenter
{
    public enum OverlayPresentationType
    {
        Show,
        Hide,
        Cleanup
    }

    public interface IOverlayPresentationRequest<TVm> where TVm : IBaseVm
    {
        OverlayPresentationType PresentationType { get; }
        Func<Task<TVm>> ViewModelFactory { get; }
    }

    /// <summary>
    /// The second type parameter binds a request to its holder view model and adds no members.
    /// </summary>
    public interface IOverlayPresentationRequest<TVm, THolderVm> : IOverlayPresentationRequest<TVm> where TVm : IBaseVm where THolderVm : class, IBaseVm
    {
    }

    public interface IOverlayHolder
    {
        Task ShowOverlay(IBaseOverlay overlay);
        Task<TVm> TryShowExistingOverlay<TVm>() where TVm : BaseOverlayVm;
        Task HideOverlay<TOverlay>() where TOverlay : IBaseOverlay;
        void HideOverlays();
        void CleanupOverlayStack();
        bool HasShownOverlays { get; }
    }
}
