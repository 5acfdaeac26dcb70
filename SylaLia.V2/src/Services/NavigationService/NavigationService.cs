/*
 * Runs push, pop, pop-to-root and remove-by-view-model-type requests against three stacks: the
 * Xamarin.Forms navigation stack, the modal stack and the Rg popup stack. Each operation calls the
 * ExtraActions hooks around the visible change: PriorToPush and AfterPush, or PriorToPop and
 * AfterPop, then BecomeTopInStack or SuspendedInStack for the page that gets uncovered or covered.
 * The stack change itself runs on the main thread. A removed FactoryVm is disposed unless its
 * popup is IExternallyOwnedPopup. Removed view models are published through OnRemove.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Services.OverlayPresenter;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views;
using ReactiveMarbles.ObservableEvents;
using ReactiveUI;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Serilog;
using Xamarin.Forms;

namespace SylaLia.V2.Services.NavigationService
{
    public class NavigationService : BaseNavigationService, INavigationService, INavigationOverlayWireup, INavigationToastWireup
    {
        public NavigationService(INavigationExtraActions extraActions) : base(extraActions) => StartProcessing();

        /// <summary>
        /// Read-only view of onRemove. It emits the view model of each page removed by a pop, a pop
        /// to root or a remove, after AfterPop has run for that page.
        /// </summary>
        public IObservable<IBaseVm> OnRemove => onRemove.AsObservable();

        /// <summary>
        /// LastOrDefault picks the holder nearest the top of the navigation stack. The result is
        /// null when Navigation is null or when no page implements IToastHolder.
        /// </summary>
        public IToastHolder ToastHolder => Navigation?.NavigationStack.OfType<IToastHolder>().LastOrDefault();

        /// <summary>
        /// Finds the topmost HeaderPage bound to THolderVm even if other pages sit above it.
        /// TopOverlayHolder, by contrast, only returns the very top page, and only when that page
        /// is an IOverlayHolder.
        /// </summary>
        public IOverlayHolder OverlayHolder<THolderVm>() where THolderVm : class, IBaseVm => Navigation?.NavigationStack.OfType<HeaderPage<THolderVm>>().LastOrDefault();

        public IOverlayHolder TopOverlayHolder() => Navigation?.NavigationStack.LastOrDefault() as IOverlayHolder;

        #region DoNavigation

        protected override async Task<TVm> ProcessPushNavigation<TVm>(INavigationRequest<TVm> request)
        {
            // When replacing an existing root, pages above it are popped first. The old root's
            // page and view model then get OnPoppedFromStack and are disposed, because assigning
            // MainPage later discards them without the pop path. Otherwise, if TVm implements
            // IUniqueInStack and a page bound to TVm is already on the stack, that page is moved
            // to the top and no new page is pushed.
            if (!RootPage.IsDefault() && request.NavigationType == NavigationType.ReplaceRoot)
            {
                if (Navigation.NavigationStack.Count > 1)
                    await ProcessPopToRootNavigation(null);

                if (RootPage.BindingContext is BaseVm viewVm)
                {
                    if (RootPage is IBasePage rootPage) await rootPage.OnPoppedFromStack();
                    await viewVm.OnPoppedFromStack();
                    (viewVm as FactoryVm)?.Dispose();
                }
            }
            else if (typeof(IUniqueInStack).IsAssignableFrom(typeof(TVm)) && Navigation.NavigationStack.FirstOrDefault(x => x.BindingContext is TVm) is { } hasPage)
                return await RearrangeToFront<TVm>(hasPage);

            var page = ResolvePage<TVm>();
            // ResolvePage yields default when no page is registered for TVm, so the push fails
            // before any view model is built.
            if (page.IsDefault()) throw new NullReferenceException("Page type not registered for " + typeof(TVm).Name);

            // Uses the request's factory when one is given and rejects a default result. Otherwise
            // it resolves TVm from CompositionRoot on a thread-pool thread.
            Func<Task<TVm>> resolveVmFunc = async () =>
            {
                if (!request.ViewModelFactory.IsDefault())
                {
                    var viewModel = await request.ViewModelFactory();
                    if (viewModel.IsDefault())
                        throw new ArgumentException("Can't create ViewModel(" + typeof(TVm).Name + ") by provided factory", nameof(request.ViewModelFactory));
                    return viewModel;
                }
                else
                {
                    Logger.Debug("Vm resolve");
                    return await Task.Run(CompositionRoot.Resolve<TVm>);
                }
            };
            // With no root yet, the page is shown before it has a view model. The view model is
            // resolved once, 0.2 s after the first Appearing, and assigned on the main thread. As
            // a result, PriorToPush, AfterPush and the return value may still see page.ViewModel
            // unset on this path.
            if (RootPage.IsDefault())
                ((Page)page).Events().Appearing
                    .Take(1)
                    .Do(_ => Constants.DebugBenchmark.Dump("Page OnAppearing"))
                    .Delay(TimeSpan.FromSeconds(0.2))
                    .SelectMany(async _ => await resolveVmFunc())
                    .Do(_ => Logger.Debug("Vm resolved"))
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(x => page.ViewModel = x);
            else page.ViewModel = await resolveVmFunc();

            await ExtraActions.PriorToPush(page, page.ViewModel);

            // ReplaceRoot wraps the page in a new NavigationPage and assigns it as MainPage. For
            // the first root this is done directly; later roots are set through the main thread.
            if (request.NavigationType == NavigationType.ReplaceRoot)
            {
                if (RootPage.IsDefault())
                {
                    Xamarin.Forms.Application.Current.MainPage = new NavigationPage(page as Page);
                }
                else
                {
                    await Device.InvokeOnMainThreadAsync(() =>
                   {
                       var app = Xamarin.Forms.Application.Current;
                       NavigationPage rootPage = new NavigationPage(page as Page);
                       app.MainPage = rootPage;
                       return rootPage;
                   });
                }

            }
            else
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    // The checks run in this order, so a page that is both IModalPage and
                    // PopupPage goes to the modal stack. A PopupPage goes to the popup stack, and
                    // anything else is pushed onto the navigation stack.
                    if (page is IModalPage)
                        await Navigation.PushModalAsync(page as Page, true);
                    else if (page is PopupPage popup)
                    {
                        // Only one popup per view model type is allowed; a second push of the same
                        // TVm throws.
                        if (PopupStack.Any(p => p.BindingContext is TVm))
                            throw new InvalidOperationException("Popup with provided Vm is already on stack");
                        await PopupNavigation.PushAsync(popup, true);
                    }
                    else await Navigation.PushAsync(page as Page, true);
                });
            }

            await ExtraActions.AfterPush(page, page.ViewModel);

            // Uses the PrevPage property of the base class. When it is bound to an IBaseVm, it is
            // told it is now covered by the new page.
            if (PrevPage is { } prevPage && prevPage.BindingContext is IBaseVm prevVm)
                await ExtraActions.SuspendedInStack(prevPage as IBasePage, prevVm);

            return page.ViewModel;
        }

        /// <summary>
        /// Returns the view model without changes when the page is already on top. Otherwise the
        /// same page instance is removed and pushed again, so its view model is kept, not
        /// recreated. The page becomes top and the former top page is told it is suspended.
        /// </summary>
        private async Task<TVm> RearrangeToFront<TVm>(Page uniquePage) where TVm : class, IBaseVm
        {
            var vm = uniquePage.BindingContext as TVm;
            var topPage = TopPage;
            if (uniquePage == topPage) return vm;

            Navigation.RemovePage(uniquePage);
            await Navigation.PushAsync(uniquePage);
            await ExtraActions.BecomeTopInStack(uniquePage as IBasePage, vm);
            await ExtraActions.SuspendedInStack(topPage as IBasePage, topPage.BindingContext as IBaseVm);
            return vm;
        }

        protected override async Task ProcessPopNavigation(INavigationRequest request)
        {
            // Nothing is popped when only the root is on the navigation stack and there are no
            // popups or modals.
            if (Navigation.NavigationStack.Count < 2 && PopupStack.IsNullOrEmpty() && Navigation.ModalStack.IsNullOrEmpty()) return;

            // True when the caller names a popup that is not the top one. In that case the top
            // popup stays on top and does not get BecomeTopInStack afterwards.
            var removeUnderTopPopup = TopPopupPage is not null && request.PopupToRemove is not null && TopPopupPage != request.PopupToRemove;
            // Priority order: the explicitly named popup, then the top popup, then the top modal,
            // then the top page. Example: with a popup open over a modal, a plain pop closes the
            // popup first.
            var poppingPage = request.PopupToRemove ?? TopPopupPage ?? TopModalPage ?? TopPage;
            var vm = poppingPage.BindingContext as IBaseVm;
            if (poppingPage is IBasePage poppingBasePage)
                await ExtraActions.PriorToPop(poppingBasePage, vm);

            await Device.InvokeOnMainThreadAsync(async () =>
            {
                if (poppingPage is IModalPage)
                {
                    await Navigation.PopModalAsync();
                    (vm as FactoryVm)?.Dispose();
                }
                else if (poppingPage is PopupPage popup)
                {
                    // PopAsync removes the top popup. RemovePageAsync removes the requested one,
                    // which may lie beneath the top.
                    if (request.PopupToRemove is null) await PopupNavigation.PopAsync(true);
                    else await PopupNavigation.RemovePageAsync(request.PopupToRemove, true);
                    // Externally owned popups keep their view model alive after removal.
                    if (!(popup is IExternallyOwnedPopup)) (vm as FactoryVm)?.Dispose();
                }
                else
                {
                    await Navigation.PopAsync();
                    (vm as FactoryVm)?.Dispose();
                }
            });

            if (poppingPage is IBasePage basePage)
                await ExtraActions.AfterPop(basePage, vm);
            onRemove.OnNext(vm);
            // After popping the top popup, the next popup, if any, becomes top. In every other
            // case, including removal of a popup beneath the top one, the top navigation page gets
            // BecomeTopInStack.
            if (poppingPage is PopupPage && !removeUnderTopPopup && TopPopupPage is IBasePage popupPage)
                await ExtraActions.BecomeTopInStack(popupPage, TopPopupPage.BindingContext as IBaseVm);
            else if (TopPage is IBasePage nextPage)
                await ExtraActions.BecomeTopInStack(nextPage, TopPage.BindingContext as IBaseVm);

        }

        protected override async Task ProcessPopToRootNavigation(INavigationRequest request)
        {
            if (Navigation.NavigationStack.Count < 2)
                return;

            // Takes a snapshot of the pages above the root, topmost first, before PopToRootAsync
            // changes the stack.
            var viewsToPop = Navigation.NavigationStack.Skip(1).Reverse().VerifyAndCollectToArray();

            // Popups are cleared before the navigation stack is popped.
            await ProcessPopPopupsToRoot();

            await Device.InvokeOnMainThreadAsync(() => Navigation.PopToRootAsync(true));

            // The hooks, disposal and OnRemove emissions for the popped pages run concurrently on
            // thread-pool threads, so their order is not fixed. Pages whose BindingContext is not
            // a BaseVm are skipped.
            await Task.WhenAll(viewsToPop.Select(view => Task.Run(async () =>
            {
                if (view.BindingContext is BaseVm viewVm)
                {
                    await ExtraActions.AfterPop(view as IBasePage, viewVm);
                    (viewVm as FactoryVm)?.Dispose();
                    onRemove.OnNext(viewVm);
                }
            }))).ConfigureAwait(false);

            // ConfigureAwait(false) means this step may continue off the main thread.
            if (RootPage?.BindingContext is IBaseVm rootToShowVm)
                await ExtraActions.BecomeTopInStack(RootPage as IBasePage, rootToShowVm);
        }

        private async Task ProcessPopPopupsToRoot()
        {
            if (!HasPopups) return;

            // Iterates a copy of the stack, because each removal changes PopupStack.
            var popups = PopupStack.ToArray();
            foreach (var popup in popups)
            {
                await RemovePopupInternal<BasePopup>(popup);
                if (!(popup is IExternallyOwnedPopup))
                    (popup.BindingContext as FactoryVm)?.Dispose();
            }
        }

        protected override async Task<TVm> ProcessRemoveNavigation<TVm>(INavigationRequest<TVm> request, bool skipTop)
        {
            // Removes every navigation-stack page bound to TVm. With skipTop set, the current top
            // page is kept. The method always returns default.
            var lastPage = Navigation.NavigationStack.LastOrDefault();
            var pagesToRemove = Navigation
                .NavigationStack
                .Where(x => x.BindingContext is TVm)
                .Where(x => !skipTop || lastPage.IsDefault() || x != lastPage)//check that page != current
                .ToArray();

            // No match only logs; nothing is popped.
            if (pagesToRemove is null || pagesToRemove.Length == 0)
                Logger.Information("No pages to remove from stack with provided ViewModel type");
            else
                foreach (var removingPage in pagesToRemove)
                    await ProcessRemoveNavigation<TVm>(removingPage);
            return default;
        }

        private async Task ProcessRemoveNavigation<TVm>(Page removingPage) where TVm : class, IBaseVm
        {
            if (removingPage is null)
            {
                Logger.Information("No pages to remove from stack with provided ViewModel type");
                return;
            }

            var vm = removingPage.BindingContext as TVm;
            // Runs the same hook order as a pop for a page anywhere in the stack: PriorToPop,
            // removal on the main thread, disposal, AfterPop, then OnRemove.
            await ExtraActions.PriorToPop(removingPage as IBasePage, vm);
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                if (removingPage is PopupPage popup)
                {
                    await PopupNavigation.RemovePageAsync(popup, true);
                    if (!(popup is IExternallyOwnedPopup)) (vm as FactoryVm)?.Dispose();
                }
                else
                {
                    Navigation.RemovePage(removingPage);
                    (vm as FactoryVm)?.Dispose();
                }
            });
            await ExtraActions.AfterPop(removingPage as IBasePage, vm);
            onRemove.OnNext(vm);
        }

        #endregion


        #region PopUp

        /// <summary>
        /// Given a popup that is on the stack, only that popup is removed. Given null, or a popup
        /// no longer on the stack, every popup of type TPopup is removed. Example:
        /// RemovePopupInternal&lt;BasePopup&gt;(p) with p already gone removes all BasePopup pages.
        /// </summary>
        private async Task RemovePopupInternal<TPopup>(PopupPage popup = null) where TPopup : PopupPage
        {
            if (PopupStack.IsDefault()) return;
            var popupsToRemove = popup.IsDefault() || !PopupStack.Contains(popup)
                ? PopupStack.Where(p => p is TPopup).ToArray()
                : new[] { popup };

            if (!popupsToRemove.NotNullAndAny()) return;
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                foreach (var p in popupsToRemove)
                {
                    await PopupNavigation.RemovePageAsync(p, true);
                    // Each popup's OnPoppedFromStack runs on the thread pool and is awaited before
                    // the next popup is removed.
                    if (p.BindingContext is BaseVm vm)
                        await Task.Run(async () =>
                        {
                            await vm.OnPoppedFromStack();
                        });
                    if (!(p is IExternallyOwnedPopup))
                        (p.BindingContext as FactoryVm)?.Dispose();
                }
            });
        }

        public bool HasPopups => PopupStack.NotNullAndAny();

        #endregion
    }
}
