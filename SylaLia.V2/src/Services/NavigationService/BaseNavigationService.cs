/*
 * Runs page navigation through one ordered queue: each request is wrapped as a deferred task,
 * written to a single-reader channel and run one at a time by StartProcessing, and the caller gets
 * the request's completion task to await the result. Generic requests run inline instead while the
 * navigation stack has no root page. The generic path also rejects a repeated push of an equal
 * request within a short per-platform window, using a marker field and a one-shot timer under a
 * shared lock. Derived classes supply the actual push, remove and pop operations, and
 * DefaultNavigationExtraActions forwards push and pop lifecycle hooks to the page and view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using ReactiveUI;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SylaLia.V2.Services.NavigationService
{
    public abstract class BaseNavigationService : ReactiveObject
    {
        protected readonly Subject<IBaseVm> onRemove = new Subject<IBaseVm>();
        
        /// <summary>
        /// Holds deferred navigation work in arrival order; only StartProcessing reads from it.
        /// </summary>
        private readonly Channel<Func<Task>> navigationRequestsQueue;
        
        /// <summary>
        /// Window in milliseconds during which an equal push request is refused: 3000 on iOS, 1500
        /// on other platforms.
        /// </summary>
        private static int fastPushReleasePeriod =
            DeviceInfo.Platform == DevicePlatform.iOS ? 3000 : 1500;
        
        /// <summary>
        /// One-shot timer that clears previousRequest once the window has passed; it is replaced on
        /// each push and disposed during cleanup.
        /// </summary>
        private Timer previousRequestRelease;
        /// <summary>
        /// Guards previousRequest and previousRequestRelease, which are touched by the processing
        /// loop and by timer callbacks on other threads.
        /// </summary>
        private readonly object previousRequestLock = new object();
        private object previousRequest;

        protected ILogger Logger { get; }
        protected INavigationExtraActions ExtraActions { get; }

        /// <summary>
        /// Null when there is no main page or its navigation stack is empty.
        /// </summary>
        protected static Page RootPage => Navigation
            ?.NavigationStack
            ?.FirstOrDefault();
        
        protected static INavigation Navigation => Application.Current.MainPage?.Navigation;
        protected static IPopupNavigation PopupNavigation => global::Rg.Plugins.Popup.Services.PopupNavigation.Instance;
        protected static IReadOnlyList<PopupPage> PopupStack => PopupNavigation.PopupStack;
        protected static Page TopPage => Navigation?.NavigationStack.LastOrDefault();
        protected static Page TopModalPage => Navigation?.ModalStack.LastOrDefault();
        protected static Page TopPopupPage => PopupStack.LastOrDefault();
        /// <summary>
        /// Second page from the top: for a stack [A, B, C] it is B, and for a single page it is
        /// null.
        /// </summary>
        protected static Page PrevPage => Navigation?.NavigationStack.Reverse().Skip(1).FirstOrDefault();

        protected BaseNavigationService(INavigationExtraActions extraActions)
        {
            Logger = this.Logger();
            ExtraActions = extraActions;
            // SingleReader is set because StartProcessing is the only consumer, which lets the
            // channel use a cheaper reader.
            navigationRequestsQueue = Channel.CreateUnbounded<Func<Task>>(new UnboundedChannelOptions
            {
                SingleReader = true
            });
        }
        
        /// <summary>
        /// A derived class has to start this loop, or queued requests are never run. Each request
        /// is awaited before the next is read, so two navigations never overlap. The loop ends only
        /// when the channel writer is completed.
        /// </summary>
        protected async Task StartProcessing()
        {
            await foreach(var request in navigationRequestsQueue.Reader.ReadAllAsync())
            {
                await request();
            }
        }
        
        /// <summary>
        /// The outer task completes once the request is queued, and the inner task completes with
        /// the view model when navigation finishes. With no root page yet, the request runs inline,
        /// so the outer task completes only after navigation itself.
        /// </summary>
        public async Task<Task<TVm>> Navigate<TVm>(INavigationRequest<TVm> request) where TVm : class, IBaseVm
        {
            if (RootPage.IsDefault())
            {
                await ProcessNavigation(request);
            }
            else
            {
                await navigationRequestsQueue.Writer.WriteAsync(() => ProcessNavigation(request));
            }
            return request.CompletionSource.Task;
        }

        public async Task<Task> Navigate(INavigationRequest request)
        {
            // Non-generic requests are always queued, even when no root page exists.
            await navigationRequestsQueue.Writer.WriteAsync(() => ProcessNavigation(request));
            return request.CompletionSource.Task;
        }

        private async Task ProcessNavigation(INavigationRequest request)
        {
            Logger.Information("navigation {Type}", request.NavigationType);

            lock (previousRequestLock)
            {
                // Clearing the marker here means a pop or pop-to-root lets an equal push go
                // through right away.
                CleanupPreviousRequest();
            }

            try
            {
                switch (request.NavigationType)
                {
                    case NavigationType.Pop:
                        await ProcessPopNavigation(request);
                        break;
                    case NavigationType.PopToRoot:
                        await ProcessPopToRootNavigation(request);
                        break;
                    default:
                        throw new NotSupportedException("Not supported navigation type");
                }

                // Pop requests carry no value, so the completion is signalled with Unit.
                request.CompletionSource.SetResult(Unit.Default);
            }
            catch (Exception e)
            {
                LoggerEx.Error(Logger, e, nameof(ProcessNavigation));
                // The failure is passed to the waiting caller and not rethrown, so the processing
                // loop keeps running for later requests.
                request.CompletionSource.SetException(e);
            }
            
            Logger.Information("Navigation stack: {Stack}", Navigation.NavigationStack.Count);
        }
        
        private void CleanupPreviousRequest()
        {
            previousRequestRelease?.Dispose();
            previousRequest = null;
        }


        private async Task ProcessNavigation<TVm>(INavigationRequest<TVm> request) where TVm : class, IBaseVm
        {
            Logger.Information("navigation {Type} -> {Vm}", request.NavigationType,
                request.GetType().GetGenericArguments().FirstOrDefault()?.Name);

            // Timer callback: clears only the marker and leaves the timer to be disposed by the
            // next push or cleanup.
            void ReleaseLockObject(object o)
            {
                lock (previousRequestLock)
                {
                    previousRequest = null;
                }
            }
            
            try
            {
                TVm result;
                
                switch (request.NavigationType)
                {
                    case NavigationType.Push:
                        lock (previousRequestLock)
                        {
                            // Duplicate detection depends on the request type's Equals. For
                            // example, on Android an equal push within 1500 ms throws here, and
                            // that caller's completion task faults while the first navigation
                            // continues.
                            if (request.Equals(previousRequest))
                            {
                                throw new InvalidOperationException("Fast duplicate push navigation request");
                            }

                            previousRequest = request;
                            previousRequestRelease?.Dispose();
                            // Due time is the push window, and a period of -1 makes the timer fire
                            // once.
                            previousRequestRelease = new Timer(ReleaseLockObject, null, fastPushReleasePeriod, -1);
                        }

                        result = await ProcessPushNavigation(request);
                        break;
                    case NavigationType.ReplaceRoot:
                        result = await ProcessPushNavigation(request);
                        break;
                    case NavigationType.Remove:
                        result = await ProcessRemoveNavigation(request, false);
                        break;
                    case NavigationType.RemoveSkipTop:
                        result = await ProcessRemoveNavigation(request, true);
                        break;
                    default:
                        throw new NotSupportedException("Not supported navigation type");
                }
                request.CompletionSource.SetResult(result);
            }
            catch (Exception e)
            {
                LoggerEx.Error(Logger, e, nameof(ProcessNavigation));
                request.CompletionSource.SetException(e);
            }
            finally
            {
                // A push keeps its marker after finishing so the duplicate guard lasts the full
                // window; every other type clears it.
                if (request.NavigationType != NavigationType.Push)
                {    
                    lock (previousRequestLock)
                    {
                        CleanupPreviousRequest();
                    }
                }
            }
            
            Logger.Information("Navigation stack: {Stack}", Navigation.NavigationStack.Count);
        }
        
        protected static IBasePage<TVm> ResolvePage<TVm>() where TVm : class, IBaseVm 
            => CompositionRoot.ResolvePage<TVm>() as IBasePage<TVm>;

        protected abstract Task<TVm> ProcessPushNavigation<TVm>(INavigationRequest<TVm> request)
            where TVm : class, IBaseVm;
        protected abstract Task<TVm> ProcessRemoveNavigation<TVm>(INavigationRequest<TVm> request, bool skipTop)
            where TVm : class, IBaseVm;
        protected abstract Task ProcessPopNavigation(INavigationRequest request);
        protected abstract Task ProcessPopToRootNavigation(INavigationRequest request);
    }

    /// <summary>
    /// Lifecycle hooks called around stack changes: the pre-push and pre-pop hooks do nothing,
    /// while the others forward to the view model and, after a pop, also to the page.
    /// </summary>
    public class DefaultNavigationExtraActions : INavigationExtraActions
    {
        public Task PriorToPush<TVm>(IBasePage<TVm> page, TVm vm) where TVm : class, IBaseVm
        {
            return Task.CompletedTask;
        }

        public Task AfterPush<TVm>(IBasePage<TVm> page, TVm vm) where TVm : class, IBaseVm
        {
            // A null view model is skipped, so a page pushed without one raises no push callback.
            return vm.IsDefault() ? Task.CompletedTask : vm.OnPushedToStack();
        }
        
        public Task PriorToPop(IBasePage page, IBaseVm vm)
        {
            return Task.CompletedTask;
        }

        public async Task AfterPop(IBasePage page, IBaseVm vm)
        {
            // The page is notified before its view model, and the view model call waits for the
            // page call to finish.
            await page.OnPoppedFromStack();
            await vm.OnPoppedFromStack();
        }

        public Task BecomeTopInStack(IBasePage page, IBaseVm vm)
        {
            return vm.IsDefault() ? Task.CompletedTask : vm.OnBecomeTopInStack();
        }

        public Task SuspendedInStack(IBasePage page, IBaseVm vm)
        {
            return vm.OnSuspendedInStack();
        }
    }
}
