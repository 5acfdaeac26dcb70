/*
 * Drives app startup and keeps background parts in step with login, sync and app-lifecycle state.
 * Start stops audio whenever the app goes inactive and picks the first screen from the stored
 * token. Once the main page first appears, it runs StartContinuation on the thread pool. That
 * continuation derives SynchronizationStatus from the startup sync service and the account
 * service, then starts the global services. ISuspendable services are resumed only while sync is
 * Ready, the app is active and no external suspend request is held. Callers hold external suspend
 * requests through disposable handles that share one counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using SylaLia.Plugin.AudioManager;
using SylaLia.V2.Models;
using SylaLia.V2.ViewModels;
using Campus.API.V2.RestClient.Token;
using Refit;
using Campus.Common.SharedHelpers.Models;
using ReactiveMarbles.ObservableEvents;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace SylaLia.V2.Services
{
    public class AppStateMaintainer : ReactiveObject, IAppStartupService
    {
        private readonly Serilog.ILogger logger;
        private readonly Func<IAccountService> accountService;
        private readonly ITokenProvider tokenProvider;
        private readonly IAppTrackingService appTrackingService;
        private readonly INavigationService navigationService;
        private readonly Func<IEnumerable<ISuspendable>> suspendables;
        private readonly Func<IEnumerable<IGlobalService>> otherGlobalServices;
        private readonly IAudioManager audioManager;
        public SyncStatus SynchronizationStatus { [ObservableAsProperty] get; }
        /// <summary>
        /// Stays null until StartContinuation has run after the first Appearing.
        /// </summary>
        public IObservable<SyncStatus> SynchronizationStatusObservable { get; private set; }

        //reactive backing helpers
        private int externalSuspendRequestCounter;
        /// <summary>
        /// Mirrors whether the counter is above zero. It is set only on the 0 to 1 and 1 to 0
        /// transitions, so observers see one change per suspend period.
        /// </summary>
        [Reactive] private bool IsSuspendExternallyRequested { get; set; }

        /// <summary>
        /// Reference-counted: two requests give counter 2 with the flag true. Disposing one leaves
        /// 1 with the flag still set; disposing the other reaches 0 and clears it. Interlocked
        /// keeps the count exact across threads, and the handle from Disposable.Create runs the
        /// removal only once even if disposed twice.
        /// </summary>
        public IDisposable AddExternalSuspendRequest()
        {
            int count = Interlocked.Increment(ref externalSuspendRequestCounter);
            if (count == 1)
            {
                IsSuspendExternallyRequested = true;
            }
            else if(count <= 0)
            {
                // A count of zero or less right after incrementing means more removals than
                // additions have happened.
                throw new InvalidProgramException("Missing Add-Remove ExternalSuspendRequest invocation!");
            }
            return System.Reactive.Disposables.Disposable.Create(RemoveExternalSuspendRequest);
        }

        private void RemoveExternalSuspendRequest()
        {
            int count = Interlocked.Decrement(ref externalSuspendRequestCounter);
            if (count == 0)
            {
                IsSuspendExternallyRequested = false;
                return;
            }
            if (count < 0)
            {
                throw new InvalidProgramException("Missing Add-Remove ExternalSuspendRequest invocation!");
            }
        }

        public AppStateMaintainer(Func<IAccountService> accountService,
            ITokenProvider tokenProvider, 
            INavigationService navigationService,
            IAppTrackingService appTrackingService,
            Func<IEnumerable<ISuspendable>> suspendables,
            Func<IEnumerable<IGlobalService>> otherGlobalServices, 
            IAudioManager audioManager)
        {
            logger = this.Logger();
            this.accountService = accountService;
            this.tokenProvider = tokenProvider;
            this.appTrackingService = appTrackingService;
            this.navigationService = navigationService;
            this.suspendables = suspendables;
            this.otherGlobalServices = otherGlobalServices;
            this.audioManager = audioManager;
        }

        public void Start()
        {
            // The subscription is kept for the service's lifetime, so audio is stopped on every
            // Inactive state.
            appTrackingService
                .Where(x => x == AppState.Inactive).Subscribe(x =>
                {
                    audioManager.Stop();
                });

            var isAuth = tokenProvider.AuthorizationToken.IsValid();
            Serilog.Log.Logger.Information("Initial navigation with Authenticated: {Authenticated}", isAuth);
            // Both checks must pass: a valid token whose State is still Unauthorized or lower
            // leads to the authorization screen.
            if (isAuth && tokenProvider.AuthorizationToken.State() > TokenState.Unauthorized)
            {
                navigationService.Navigate<HomeVm>(NavigationRequest<HomeVm>.ReplaceRoot());
            }
            else
            {
                navigationService.Navigate<AuthorizationVm>(NavigationRequest<AuthorizationVm>.ReplaceRoot());
            }
            
            // MainPage is read after the root navigation above, and Take(1) means the continuation
            // runs only on its first Appearing.
            Application.Current.MainPage.Events().Appearing.Take(1) 
                .Subscribe(__ =>
                {
                    Serilog.Log.Logger.Debug("IGlobalServices startup start");
                    Task.Run(StartContinuation); //NOTE: hack just because GlobalEvents.SubscribeOnBackgroundThread is not exposed yet
                    Serilog.Log.Logger.Debug("IGlobalServices startup finish");
                });
        }

        private void StartContinuation()
        {
            SynchronizationStatusObservable = CreateSyncStatusObservable();

            // All three must agree: sync Ready, an active app state and no external suspend
            // request. LowMemory states are filtered out, so they neither suspend nor resume
            // anything. Nothing is emitted until the app tracking subject reports a state after
            // this subscription, because it does not replay earlier ones. DistinctUntilChanged
            // limits Resume and Suspend calls to real changes, which run on the task pool.
            SynchronizationStatusObservable.CombineLatest(
                    appTrackingService.Where(state => state != AppState.LowMemory),
                    this.WhenAnyValue(x => x.IsSuspendExternallyRequested),
                    (syncStatus, appState, manualSuspendRequest) => syncStatus == SyncStatus.Ready && appState.IsActive() && !manualSuspendRequest)
                .DistinctUntilChanged()
                .ObserveOn(RxApp.TaskpoolScheduler)
                .Subscribe(isResumed =>
                {
                    var action = isResumed ? new Action<ISuspendable>(x => x.Resume()) : x => x.Suspend();
                    // The factory is called on each change, so the set comes from whatever it
                    // returns at that moment.
                    foreach (var ser in suspendables())
                    {
                        action(ser);
                    }
                    logger.Information("Suspendables state changed: {State}", isResumed ? "Resumed" : "Suspended");
                });


            // Global services start only after the status pipeline above has been subscribed.
            foreach (var gs in otherGlobalServices())
            {
                gs.Start();
            }
        }

        private IObservable<SyncStatus> CreateSyncStatusObservable()
        {
            // First throws when no StartupSyncService is among the global services, so one must be
            // registered.
            var synService = otherGlobalServices().OfType<StartupSyncService>().First();

            // ToPropertyEx stores each combined status in SynchronizationStatus; no status exists
            // until all four sources have emitted.
            synService.IsError.CombineLatest(
                    synService.IsReady, synService.IsBusy, accountService().IsAuthenticatedObservable,
                    ToStatus)
                .DistinctUntilChanged()
                .ToPropertyEx(this, x => x.SynchronizationStatus);

            // WhenAnyValue gives each subscriber the current property value first, then every
            // change.
            return this.WhenAnyValue(x => x.SynchronizationStatus);
        }

        /// <summary>
        /// Authentication dominates: unauthenticated wins even when ready. Not ready yields
        /// InitializationError only when an error exists and nothing is busy, otherwise PendingInitialization.
        /// </summary>
        private SyncStatus ToStatus(bool isError, bool isReady, bool isBusy, bool isAuth)
        {
            // Example: isAuth true, isReady false, isError true and isBusy true give
            // PendingInitialization; once isBusy turns false the result becomes
            // InitializationError.
            var status = (isReady, isAuth) switch
            {
                (_, false) => SyncStatus.Unauthenticated,
                (true, _) => SyncStatus.Ready,
                _ => isError && !isBusy ? SyncStatus.InitializationError : SyncStatus.PendingInitialization
            };
            logger.Information("AppStatus: {{isAuth:{IsAuth}, isError:{IsError}, isBusy:{IsBusy}, isReady:{IsReady}}} => {Status}", isAuth, isError, isBusy, isReady, status);
            return status;
        }
    }
}
