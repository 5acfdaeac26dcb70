/*
 * Declares the kinds of stack navigation and the hooks invoked around push, pop and top-of-stack
 * changes, each receiving the page and its view model.
 */
using System.Threading.Tasks;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views;

namespace SylaLia.V2.Services.NavigationService
{
    public enum NavigationType
    {
        Push,
        Pop,
        Remove,
        RemoveSkipTop,
        PopToRoot,
        ReplaceRoot
    }
    
    public interface INavigationExtraActions
    {
        /// <summary>
        /// Push hooks keep the page and view model types matched through TVm, while the later hooks
        /// take the non-generic bases.
        /// </summary>
        Task PriorToPush<TVm>(IBasePage<TVm> page, TVm vm) where TVm : class, IBaseVm;
        Task AfterPush<TVm>(IBasePage<TVm> page, TVm vm) where TVm : class, IBaseVm;
        Task PriorToPop(IBasePage page, IBaseVm vm);
        Task AfterPop(IBasePage page, IBaseVm vm);
        Task BecomeTopInStack(IBasePage page, IBaseVm vm);
        Task SuspendedInStack(IBasePage page, IBaseVm vm);
    }
}
