/*
 * Drives the home screen. A schedule source feeds a published pipeline that keeps at most the ten
 * earliest upcoming or live items, binds them on the main thread to ScheduleItems, and also backs
 * the widgets. Nothing flows into that list until synchronization first reaches Ready. At that
 * point the loading state is wired, the pipeline is connected, the source switches to its polling
 * interval, and the permission requests and expired upload start. While active, the view model
 * answers an initialization error with a refresh overlay and shows role selection when the account
 * still needs a role.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SylaLia.V2.ItemsSources;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ExpiredUploader;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.V2.Services.Notifications;
using SylaLia.V2.Services.Permissions;
using SylaLia.V2.Services.PlatformServices;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Campus.Common.SharedHelpers.Extensions;
using DryIoc;
using Rg.Plugins.Popup.Pages;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Services.OverlayPresenter;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Splat;
using Debug = System.Diagnostics.Debug;
using DateTime = System.DateTime;

namespace SylaLia.V2.ViewModels
{
    public class HomeVm : FactoryVm, ILoadingVm
    {
        private readonly NotificationCenter notificationCenter;
        private readonly ILoadingDialog loadingDialog;
        private readonly IPermissionsService permissionsService;
        private readonly IExpiredUploader expiredUploader;

        private readonly ReadOnlyObservableCollection<IScheduleTimeItem> items;

        public WidgetsVm Widgets { get; }

        /// <summary>
        /// Hides the loading dialog only if it is showing; there is no other asynchronous work, so
        /// a completed task is returned.
        /// </summary>
        public override Task OnPoppedFromStack()
        {
            if (loadingDialog.IsShowing)
            {
                loadingDialog.Hide();
            }

            return Task.CompletedTask;
        }

        [Reactive] public bool DebugProperty { get; set; }

        [Reactive] public LoadingDataState LoadingDataState { get; set; }

        public ReactiveCommand<Unit, Unit> NavigateToScheduleCommand { get; }
        public ReactiveCommand<Unit, Unit> NavigateToWidgetsCommand { get; }
        public ReactiveCommand<Unit, Unit> RetryCommand { get; }

        public ReadOnlyObservableCollection<IScheduleTimeItem> ScheduleItems => items;

        public HomeVm(
            Func<IScheduleIntervalSource, WidgetsVm> widgetsVm,
            Func<DateTimeInterval, IScheduleIntervalSource> scheduleSourceFactory,
            IAccountService accountService,
            NotificationCenter notificationCenter,
            IOverlayPresenter overlayPresenter,
            IExpiredUploader expiredUploader,
            IPermissionsService permissionsService,
            ILoadingDialog loadingDialog,
            Func<ApplyModalOverlayVm> applyModalOverlayVmFactory,
            StartupSyncService syncService,
            AppStateMaintainer appStateMaintainer
            )
        {
            this.notificationCenter = notificationCenter;
            this.loadingDialog = loadingDialog;
            this.permissionsService = permissionsService;
            this.expiredUploader = expiredUploader;

            Logger.Information("HomeVm Creating");

            Lifetime.Add(Disposable.Create(() =>
            {
                Logger.Information("HomeVm Disposing");
            }));

            // Schedule and widget navigation are enabled only while the loading state counts as a
            // data state.
            var dataReady = this
                .WhenAnyValue(p => p.LoadingDataState)
                .Select(s => s.InDataState());

            NavigateToScheduleCommand = NavigationService.CreatePushCommand<IScheduleEventsList, ScheduleVm>(null, null, dataReady);

            // Pushes the existing Widgets instance instead of resolving a new one; Widgets is
            // assigned further down, which works because the lambda is read only when the command
            // executes.
            NavigateToWidgetsCommand =
                NavigationService.CreatePushCommand<WidgetsVm>(() => Task.FromResult(Widgets), dataReady);

            LoadingDataState = LoadingDataState.Initializing;

            // The source starts with an empty interval and receives the polling interval only
            // after the first Ready status; it is disposed with Lifetime.
            var scheduleSource = scheduleSourceFactory(DateTimeInterval.Empty).DisposeWith(Lifetime);

            RetryCommand = ReactiveCommand.CreateFromTask(scheduleSource.Refresh);

            // StartWith gives subscribers an initial empty changeset before the source reports
            // anything. The EndTime filter is evaluated only as items are added or updated.
            // AutoRefresh re-runs the second filter whenever an item's TimeState changes, so items
            // that leave the upcoming or live period drop out. Top then keeps the ten with the
            // earliest StartTime. Because of Publish, nothing flows until Connect is called later.
            var itemsCacheCnx = scheduleSource
                .Source
                .Connect()
                .SubscribeOn(RxApp.TaskpoolScheduler)
                .StartWith(ChangeSet<IScheduleTimeItem, Guid>.Empty)
                .Filter(vm => vm.EndTime.IsInFuture())
                .AutoRefresh(i => i.TimeState)
                .Filter(vm => !vm.Type.Is(CommonScheduleType.HsOut) && vm.TimeState.IsInUpcomingTodayOrLivePeriod())
                .Top(SortExpressionComparer<IScheduleTimeItem>.Ascending(i => i.StartTime), 10)
                .Publish();

            // The cache subscribes to the published stream, but it stays empty until that stream
            // is connected.
            var itemsCache = itemsCacheCnx.AsObservableCache().DisposeWith(Lifetime);

            // Changes are applied to the bound collection on the main thread; in DynamicData, a
            // changeset of more than 25 changes resets the collection instead of applying them one
            // by one.
            itemsCache.Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out items, 25)
                .SubscribeWithErrorLogging()
                .DisposeWith(Lifetime);

            Widgets = widgetsVm(scheduleSource);

            this.WhenAnyValue(p => p.LoadingDataState)
                .Do(s => Logger.Information("LoadingDataState - {State}", s))
                .Subscribe()
                .DisposeWith(Lifetime);

            this.WhenActivated(d =>
                {
                    // DistinctUntilChanged plus Where reacts only when the status enters
                    // InitializationError, not on each repeat. After NavigationRefreshDelay, every
                    // overlay is hidden and a modal is shown; its first apply triggers the sync
                    // retry command once.
                    appStateMaintainer.SynchronizationStatusObservable
                        .Select(x => x == SyncStatus.InitializationError)
                        .DistinctUntilChanged()
                        .Where(x => x)
                        .SelectMany(x => Observable.Timer(Constants.NavigationRefreshDelay))
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .SelectMany(_ =>
                        {
                            overlayPresenter.HideAll<HomeVm>();
                            return overlayPresenter.Show(() =>
                            {
                                var vm = applyModalOverlayVmFactory();
                                vm.Description = Localize.AccountIsNotReady;
                                vm.ApplyButtonTitle = Localize.Refresh;
                                vm.ApplyCommand.Take(1).InvokeCommand(syncService.RequestRetryCommand);
                                return Task.FromResult(vm);
                            });
                        })
                        .Subscribe()
                        .DisposeWith(d);

                    // This check runs on each activation.
                    if (accountService.NeedSetRole)
                    {
                        overlayPresenter.Show<RoleSelectionVm>();
                    }
                }
            );

            // Runs once, at the first status at or past Ready; later drops below it do not
            // undo the wiring.
            appStateMaintainer.SynchronizationStatusObservable
                .Where(x => (uint) x >= (uint) SyncStatus.Ready)
                .Take(1)
                .ToSignal()
                .Subscribe(_ =>
                {
                    // The has-items stream begins with true before any count arrives, then follows
                    // whether the cache holds at least one item.
                    this
                        .WireUpLoadingState(
                            Connection,
                            scheduleSource,
                            itemsCache
                                .CountChanged.Select(x => x > 0)
                                .DistinctUntilChanged()
                                .StartWith(true))
                        .DisposeWith(Lifetime);

                    // Starts the flow from the schedule source into the cache; before this, the
                    // home list stays empty.
                    itemsCacheCnx.Connect().DisposeWith(Lifetime);
                    // Switches the source from the empty interval it was created with to polling.
                    scheduleSource.Interval = SylaLia.V2.ItemsSources.IScheduleIntervalSource.PollingInterval;
                    OnInitializationFinished();
                })
                .DisposeWith(Lifetime);

        }

        /// <summary>
        /// Each ready value is delayed by two seconds. Timeout errors if no value arrives within
        /// five seconds, counting that delay, and Catch turns the timeout or any error into true.
        /// For example, a ready value at one second passes at three seconds, while silence until
        /// five seconds still yields true. A false value stops the requests. Camera access is
        /// requested before the microphone.
        /// </summary>
        void OnInitializationFinished()
        {
            notificationCenter
                .ReadyObservable
                .Delay(TimeSpan.FromSeconds(2))
                .Timeout(TimeSpan.FromSeconds(5))
                .Catch(Observable.Return(true))
                .Where(val => val)
                .SelectMany(_ => permissionsService.CheckAndRequestCameraAsync(true))
                .SelectMany(_ => permissionsService.CheckAndRequestMicAsync(true))
                .Subscribe()
                .DisposeWith(Lifetime);

            // The expired-upload check starts here, and its subscription is disposed with
            // Lifetime.
            expiredUploader.CheckAndLoad()
                .ToObservable()
                .Subscribe()
                .DisposeWith(Lifetime);
        }
    }
}
