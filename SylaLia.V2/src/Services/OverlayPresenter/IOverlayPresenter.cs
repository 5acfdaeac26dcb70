/*
 * Entry point for showing and hiding overlays, either within a holder chosen by its view model
 * type or without naming one.
 */
using System;
using System.Threading.Tasks;
using SylaLia.V2.ViewModels;

namespace SylaLia.V2.Services.OverlayPresenter
{
    public interface IOverlayPresenter
    {
        /// <summary>
        /// Factories of this shape take a Func&lt;Task&gt; argument and return the view model, and
        /// the factory parameter defaults to null.
        /// </summary>
        Task<TVm> Show<TVm, THolderVm>(Func<Func<Task>, Task<TVm>> viewModelFactory = null)
            where TVm : BaseOverlayVm
            where THolderVm : class, IBaseVm;

        Task<TVm> Show<TVm>(Func<Task<TVm>> viewModelFactory = null) where TVm : BaseOverlayVm;

        Task<TVm> ShowWithHideAction<TVm>(Func<Func<Task>, Task<TVm>> viewModelFactory = null)
            where TVm : HideActionOverlayVm;

        Task Hide<TVm, THolderVm>()
            where TVm : BaseOverlayVm
            where THolderVm : class, IBaseVm;

        void HideAll<THolderVm>() where THolderVm : class, IBaseVm;
        bool HasShownOverlays<THolderVm>() where THolderVm : class, IBaseVm;
    }
}
