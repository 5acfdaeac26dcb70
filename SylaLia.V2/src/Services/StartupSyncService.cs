/*
 * Synchronizes three groups of resources at startup: user resources, resources for the current
 * role, and resources for the available roles. Each group has its own reactive command that runs
 * on the task pool and returns true on success. Each group's readiness comes from combining its
 * members' ReadyObservable streams, and IsReady is true only when all three groups are ready. When
 * no command is running, the latest result of some command was a failure, and not everything is
 * ready, the retry command becomes executable; IsError exposes that state. Start must be called to
 * subscribe to the account streams, and running the retry command re-triggers only the groups that
 * are not yet ready.
 */
using Campus.API.V2.RestClient.DTOs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;
using ILogger = Serilog.ILogger;

namespace SylaLia.V2.Services
{
    public class StartupSyncService: ReactiveObject, IGlobalService
    {
        private readonly ILogger logger;
        /// <summary>
        /// These are per-stage timeouts. The user token source first gets this delay for the
        /// account sync, and CancelAfter then restarts it with the user-resources delay. For
        /// example, if the account sync finishes after 3 s, the user resources get a fresh 5 s
        /// rather than the 2 s that remain.
        /// </summary>
        private static TimeSpan userAccountCancellationDelay = TimeSpan.FromSeconds(5);
        private static TimeSpan userResourcesCancellationDelay = TimeSpan.FromSeconds(5);
        private static TimeSpan availableRoleResourcesCancellationDelay = TimeSpan.FromSeconds(10);
        private static TimeSpan roleResourcesCancellationDelay = TimeSpan.FromSeconds(10);
        private readonly IAccountService accountService;
        private readonly Func<IEnumerable<IUserResource>> userResources;
        private readonly Func<IEnumerable<IRoleResource>> roleResources;
        private readonly Func<IEnumerable<IAvailableRoleResource>> availableRoleResource;

        /// <summary>
        /// These hold the latest token source for each group. A new run cancels the group's
        /// previous source, so an older run is asked to stop.
        /// </summary>
        private CancellationTokenSource userCts;
        private CancellationTokenSource roleCts;
        private CancellationTokenSource avRolesCts;

        /// <summary>
        /// Fody generates these read-only properties from ToPropertyEx. They start false, and Start
        /// reads them to decide whether a retry applies to a group.
        /// </summary>
        [ObservableAsProperty] private bool IsUserResourcesReady { get; }
        [ObservableAsProperty] private bool IsRoleResourcesReady { get; }
        [ObservableAsProperty] private bool IsAvailableRoleResourcesReady { get; }
        [ObservableAsProperty] private bool IsAllServicesReady { get; }

        public StartupSyncService(IAccountService accountService,
                                  Func<IEnumerable<IUserResource>> userResources,
                                  Func<IEnumerable<IRoleResource>> roleResources,
                                  Func<IEnumerable<IAvailableRoleResource>> availableRoleResource)
        {
            this.logger = this.Logger();
            this.accountService = accountService;
            this.userResources = userResources;
            this.roleResources = roleResources;
            this.availableRoleResource = availableRoleResource;

            SynchronizeUserResourcesCommand = ReactiveCommand.CreateFromObservable((bool x) =>
                                                                                      Observable.FromAsync(() => SynchronizeUserResources(x)).SubscribeOn(RxApp.TaskpoolScheduler));

            SynchronizeRoleResourcesCommand = ReactiveCommand.CreateFromObservable(((UserOrganizationRole role, bool needWipe) x) =>
                                                                                      Observable.FromAsync(() => SynchronizeRoleResources(x.role, x.needWipe)).SubscribeOn(RxApp.TaskpoolScheduler));

            SynchronizeAvailableRolesResourcesCommand = ReactiveCommand.CreateFromObservable((IList<UserOrganizationRole> x) =>
                                                                                      Observable.FromAsync(() => SynchronizeAvailableRolesResources(x)).SubscribeOn(RxApp.TaskpoolScheduler));

            // True while any of the three commands runs. It is one of the inputs that blocks a
            // retry.
            IsBusy = Observable.CombineLatest(SynchronizeUserResourcesCommand.IsExecuting,
                                              SynchronizeRoleResourcesCommand.IsExecuting,
                                              SynchronizeAvailableRolesResourcesCommand.IsExecuting,
                                              (x1, x2, x3) => x1 || x2 || x3)
                           .DistinctUntilChanged();

            // StartWith(true) makes the combined result true before any run, so no retry is
            // offered at startup. After that it reflects the latest result of each command. For
            // example, user true, role false and available true give false.
            var lastSynchronizationSuccess = Observable.CombineLatest(SynchronizeUserResourcesCommand.StartWith(true),
                                                                      SynchronizeRoleResourcesCommand.StartWith(true),
                                                                      SynchronizeAvailableRolesResourcesCommand.StartWith(true),
                                                                      (x1, x2, x3) => x1 && x2 && x3)
                                              .DistinctUntilChanged();

            // The account service is added to the user group, so user readiness also waits on it.
            var clearableUserResources = userResources.Invoke().OfType<ISynchronizable>().Append(accountService).ToArray();
            logger.Information("UserResources ISynchronizables: {Services}",String.Join(",",clearableUserResources.Select(x=>x.GetType().Name)));
            // The group counts as ready only when every member's latest ReadyObservable value is
            // true. CombineLatest emits nothing until each member has emitted once, so the
            // property stays false until then.
            clearableUserResources.Select(x => x.ReadyObservable)
                                                  .CombineLatest((states) =>
                                                  {
                                                      logger.Information("UserResources ISynchronizables states: {States}", String.Join(",",states));
                                                      return states.All(x => x);
                                                  }).DistinctUntilChanged()
                                                  .ObserveOn(RxApp.MainThreadScheduler).ToPropertyEx(this, x => x.IsUserResourcesReady);

            // Unlike the user group, the role group does not include the account service.
            var clearableRoleRecourses = roleResources.Invoke().OfType<ISynchronizable>().ToArray();
            logger.Information("RoleResources ISynchronizables: {Services}",String.Join(",",clearableRoleRecourses.Select(x=>x.GetType().Name)));
            clearableRoleRecourses.Select(x => x.ReadyObservable)
                                                  .CombineLatest((states) =>
                                                  {
                                                      logger.Information("RoleResources ISynchronizables states: {States}", String.Join(",",states));
                                                      return states.All(x => x);
                                                  }).DistinctUntilChanged()
                                                  .ObserveOn(RxApp.MainThreadScheduler).ToPropertyEx(this, x => x.IsRoleResourcesReady);

            var clearableAvailableRoleRecourses = availableRoleResource.Invoke().OfType<ISynchronizable>().ToArray();
            logger.Information("AvailableRoleResources ISynchronizables: {Services}",String.Join(",",clearableAvailableRoleRecourses.Select(x=>x.GetType().Name)));
            clearableAvailableRoleRecourses.Select(x => x.ReadyObservable)
                                                  .CombineLatest((states) =>
                                                  {
                                                      logger.Information("AvailableRoleResources ISynchronizables states: {States}",String.Join(",",states));
                                                      return states.All(x => x);
                                                  }).DistinctUntilChanged()
                                                  .ObserveOn(RxApp.MainThreadScheduler).ToPropertyEx(this, x => x.IsAvailableRoleResourcesReady);

            // This is the overall readiness, logged on each change. IsReady is built from it.
            this.WhenAnyValue(x => x.IsUserResourcesReady,
                                                   x => x.IsRoleResourcesReady,
                                                   x => x.IsAvailableRoleResourcesReady,
                                                   (x1, x2, x3) => x1 && x2 && x3)
                                     .DistinctUntilChanged()
                                     .Do(x => logger.Information("Is all ISynchronizable's ready: {State}",x))
                                     .ObserveOn(RxApp.MainThreadScheduler)
                                     .ToPropertyEx(this, x => x.IsAllServicesReady);

            IsReady = this.WhenAnyValue(x => x.IsAllServicesReady);

            // Worked case: not busy, last result false and not ready gives true. A running
            // command, a fully successful last result, or full readiness each gives false.
            var mustRetry = Observable.CombineLatest(IsBusy,
                                                     lastSynchronizationSuccess,
                                                     IsReady.Select(x => !x),
                                                     (busy, lastSyncStatus, mandatory) =>
                                                         MustRetryRule(busy, lastSyncStatus, mandatory))
                                      .DistinctUntilChanged();

            // Executing the command only waits 200 ms. Its effect comes from IsExecuting, which
            // Start watches. CanExecute follows mustRetry and starts false.
            RequestRetryCommand = ReactiveCommand.CreateFromObservable(() => Observable.Timer(TimeSpan.FromMilliseconds(200.0d)).ToSignal(),
                                                                       mustRetry.StartWith(false));

            // An error state here means exactly that a retry is currently available.
            IsError = RequestRetryCommand.CanExecute;
        }

        public IObservable<bool> IsBusy { get; }
        public IObservable<bool> IsReady { get; }
        public IObservable<bool> IsError { get; }

        public ReactiveCommand<Unit,Unit> RequestRetryCommand { get; }
        private ReactiveCommand<bool,bool> SynchronizeUserResourcesCommand { get; }
        private ReactiveCommand<(UserOrganizationRole role, bool needWipe), bool> SynchronizeRoleResourcesCommand { get; }
        private ReactiveCommand<IList<UserOrganizationRole>, bool> SynchronizeAvailableRolesResourcesCommand { get; }
        /// <summary>
        /// The result is false when the account sync or any user resource sync fails. A logout
        /// wipes the data instead and reports true, so the logout itself never triggers a retry.
        /// </summary>
        private async Task<bool> SynchronizeUserResources(bool authenticated)
        {
            userCts?.Cancel();

            if (!authenticated)
            {
                // The source is cleared so that the next call's cancel does nothing. The one just
                // cancelled stays cancelled.
                userCts = null;
                logger.Information($"UserResources wipe due to authentication reset");
                var wiped = await WipeData(userResources.Invoke().OfType<IClearableResource>());
                logger.Information("UserResources wiped: {Wiped}", wiped);
                return true;
            }

            userCts = new CancellationTokenSource(userAccountCancellationDelay);

            // If the account sync fails, the user resources are not synchronized at all.
            if (!await accountService.Synchronize(userCts.Token))
            {
                logger.Information($"IUserResources resources synchronization finished with All Success=false (AccountService failed)");
                return false;
            }

            userCts.CancelAfter(userResourcesCancellationDelay);

            return await Synchronize<IUserResource>(userCts.Token).ConfigureAwait(false);
        }

        /// <summary>
        /// The previous run is always cancelled first. A null or empty role list counts as success
        /// and syncs nothing.
        /// </summary>
        private async Task<bool> SynchronizeAvailableRolesResources(IList<UserOrganizationRole> roles)
        {
            avRolesCts?.Cancel();

            if (roles.IsNullOrEmpty())
            {
                return true;
            }

            avRolesCts = new CancellationTokenSource(availableRoleResourcesCancellationDelay);
            return await Synchronize<IAvailableRoleResource>(avRolesCts.Token);
        }

        /// <summary>
        /// Start passes needWipe as false for the initial current role and true for each later role
        /// change. Role data is therefore cleared before every role switch but not on the first
        /// sync.
        /// </summary>
        private async Task<bool> SynchronizeRoleResources(UserOrganizationRole role, bool needWipe)
        {
            if (needWipe)
            {
                roleCts?.Cancel();
                roleCts = null;
                logger.Information($"RoleResources wipe due to needWipe = true before synchronization");
                var wiped = await WipeData(roleResources.Invoke().OfType<IClearableResource>());
                logger.Information("RoleResources wiped: {Wiped}", wiped);
            }

            // With no usable role, that is a default value or an Unknown type, nothing is
            // synchronized and the run counts as success.
            if (role.IsDefault() || role.RoleType == UserRoleType.Unknown)
                return true;

            roleCts = new CancellationTokenSource(roleResourcesCancellationDelay);
            return await Synchronize<IRoleResource>(roleCts.Token)
                         .ConfigureAwait(false);
        }

        /// <summary>
        /// Each group pairs its trigger stream with a retry signal. The signal fires when the retry
        /// command starts executing and that group is not ready. StartWith(Unit.Default) lets the
        /// first trigger value run at once, without waiting for a retry.
        /// </summary>
        public void Start()
        {
            accountService.IsAuthenticatedObservable.CombineLatest(RequestRetryCommand.IsExecuting.Where(b => b && !(IsUserResourcesReady)).ToSignal().StartWith(Unit.Default),
                                                                   (x,_) => x)
                          .Select(x => SynchronizeUserResourcesCommand.Execute(x).Catch(Observable.Empty<bool>()))
                          .Switch()
                          .Subscribe();

            // The current role is emitted first with needWipe false, and later changes carry true.
            accountService.CurrentRoleObservable.Select(r => (r,true))
                          .StartWith((accountService.CurrentRole,false))
                          .CombineLatest(RequestRetryCommand.IsExecuting.Where(b => b && !IsRoleResourcesReady).ToSignal().StartWith(Unit.Default),
                                         (x,_) => x)
                          .Select(x => SynchronizeRoleResourcesCommand.Execute(x).Catch(Observable.Empty<bool>()))
                          .Switch()
                          .Subscribe();

            accountService.AvailableRolesObservable
                          .CombineLatest(RequestRetryCommand.IsExecuting.Where(b => b && !IsAvailableRoleResourcesReady).ToSignal().StartWith(Unit.Default),
                                         (x,_) => x)
                          .InvokeCommand(SynchronizeAvailableRolesResourcesCommand);
        }

        /// <summary>
        /// The group is chosen by the name of T, and any other type throws before the try block.
        /// All members run in parallel, and the result is true only if every one returns true, so
        /// an empty group gives true. Any exception, including one caused by cancellation, is
        /// logged and turned into false.
        /// </summary>
        private async Task<bool> Synchronize<T>(CancellationToken ct)
        {
            var resourceName = typeof(T).Name;
            IEnumerable<ISynchronizable> resources;

            switch(resourceName)
            {
                case nameof(IRoleResource):
                    resources = roleResources.Invoke().OfType<ISynchronizable>();
                break;
                case nameof(IAvailableRoleResource):
                    resources = availableRoleResource.Invoke().OfType<ISynchronizable>();
                break;
                case nameof(IUserResource):
                    resources = userResources.Invoke().OfType<ISynchronizable>();
                break;
                default: throw new ArgumentException("Unknown resource type");
            }

            try
            {
                logger.Information("{ResourceType} resources synchronization started", resourceName);
                var result = (await Task.WhenAll(resources.Select(x=>x.Synchronize(ct))
                                                          .ToArray())
                                       .ConfigureAwait(false)).All(success => success);
                logger.Information("{ResourceType} resources synchronization finished with All Success={Success}", resourceName, result);
                return result;
            }
            catch(Exception ex)
            {
                logger.Information("{ResourceType} resources synchronization failed", resourceName);
                logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the total count reported by each Wipe task. With no resources it returns 0
        /// without awaiting anything. Any exception is logged and also yields 0, even if some wipes
        /// finished.
        /// </summary>
        private async Task<int> WipeData(IEnumerable<IClearableResource> resources)
        {
            try
            {
                var wiped = 0;
                var wipeTasks = resources.Select(x => x.Wipe())
                                         .ToArray();

                if(wipeTasks.Any())
                    wiped = (await Task.WhenAll(wipeTasks)
                                       .ConfigureAwait(false))
                                       .Sum();

                return wiped;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return 0;
        }

        /// <summary>
        /// Here mandatory means "not all ready". A retry is required only when idle, the last
        /// result failed and readiness is still missing, and each evaluation is logged.
        /// </summary>
        bool MustRetryRule(bool busy, bool lastSyncStatus, bool mandatory)
        {
            var mustRetry = (!lastSyncStatus && !busy) && mandatory;
            logger.Information("busy:{Busy} lastSyncStatus:{LastSyncStatus} mandatory:{Mandatory} mustRetry:{MustRetry}", busy, lastSyncStatus, mandatory, mustRetry);
            return mustRetry;
        }
    }
}
