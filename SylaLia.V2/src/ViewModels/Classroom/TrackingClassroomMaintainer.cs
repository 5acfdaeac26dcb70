/*
 * Binds one scheduled classroom session to a live tracker connection. The constructor wires the
 * subscriptions: it starts the session once joining begins, sends app-state changes and periodic
 * pings to the tracker, leaves on an inactive app while joining, and reports the submit outcome.
 * Tracker responses are routed by type to the two TrackerHandler overloads. Those handlers update
 * the schedule status and complete the task that RequestJoinCommand awaits. Subscriptions in
 * SubscribesLifetime stop on join rejection, while those in Lifetime live until the maintainer is
 * disposed.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Classroom;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ClassroomTrackerClient;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.Services.Notifications;
using SylaLia.V2.Services.PlatformServices;
using SylaLia.V2.Services.Time;
using ReactiveUI;

namespace SylaLia.V2.ViewModels.Classroom
{
    public class TrackingClassroomMaintainer<TSchedule>
        : ClassroomMaintainer<TSchedule> where TSchedule : IScheduleStatusItem
    {
        /// <summary>
        /// Pending timer that resends RequestJoin after a pre-grant. A new pre-grant replaces it,
        /// so at most one resend is pending.
        /// </summary>
        private IDisposable _joinPreGrantedTimer;
        /// <summary>
        /// Shared between RequestJoinCommand, which awaits it, and the response handlers, which
        /// complete it. It is set to null when Lifetime is disposed, so later handler calls using
        /// ?. do nothing.
        /// </summary>
        private volatile TaskCompletionSource<bool> joinRequestTCS;

        public TrackingClassroomMaintainer(TSchedule schedule,
            Func<TSchedule, IClassroomMaintainer, IClassroomEvent<TSchedule>> classroomEventFactory,
            IAppTrackingService appTrackingService,
            IClassroomTrackerClient trackerClient,
            Func<Services.OverlayPresenter.IOverlayPresenter> overlayPresenterFactory,
            Func<ConfirmOverlayVm> confirmOverlayVmFactory,
            INavigationService navigationService,
            ITimeService timeService, IDialogService dialogService,
            ILoadingDialog loadingDialog,
            AppStateMaintainer appStateMaintainer,
            NotificationCenter notificationCenter,
            IScopeDisposer scopeDisposer)
            : base(schedule, classroomEventFactory, navigationService,
                timeService, dialogService, loadingDialog,
                appStateMaintainer, notificationCenter, overlayPresenterFactory,
                confirmOverlayVmFactory, scopeDisposer)
        {
            // The first time ParticipateState becomes WaitingJoin (RequestJoinCommand sets it),
            // StartCommand runs once.
            this.WhenAnyValue(p => p.Schedule.Status.ParticipateState)
                .Where(x => x == ParticipateState.WaitingJoin)
                .Take(1)
                .Select(_ => Unit.Default)
                .InvokeCommand(StartCommand)
                .DisposeWith(SubscribesLifetime);

            // Each tracker message is logged and then dispatched by its runtime type. Pong and
            // warning responses are ignored, and any other type throws ArgumentOutOfRangeException
            // inside the async handler.
            trackerClient.Start()
                .Do(x => Logger.Information("Resp - {Resp}", x.ToString()))
                .Subscribe(async message =>
                {
                    switch (message)
                    {
                        case TrackerErrorResponse error:
                            await TrackerHandler(error);
                            break;
                        case TrackerJoinInfoResponse resp:
                            // Passing Lifetime ties the pre-grant resend timer to the maintainer's
                            // full lifetime rather than to SubscribesLifetime.
                            await TrackerHandler(resp, trackerClient, this.Lifetime);
                            break;
                        case TrackerPongResponse _:
                            break;
                        case TrackerWarningResponse _:
                            break;

                        default:
                            throw new ArgumentOutOfRangeException(nameof(message));
                    }
                })
                .DisposeWith(Lifetime);

            // States that may be throttled are debounced for 500 ms on the task pool, so only the
            // last state of a burst is sent. For example, states A then B 300 ms apart send only
            // B, 500 ms after B arrives.
            appTrackingService
                .Do(x => Logger.Information("State - {State}", x))
                .Where(a => !a.DoNotThrottle())
                .Throttle(TimeSpan.FromMilliseconds(500), RxApp.TaskpoolScheduler)
                .Subscribe(
                    s => trackerClient.Send(s.ToEventType()))
                .DisposeWith(SubscribesLifetime);

            // The same DoNotThrottle predicate splits the stream, so each state is sent by exactly
            // one of the two subscriptions; these go out immediately.
            appTrackingService
                .Where(a => a.DoNotThrottle())
                .Select(s => s.ToEventType())
                .Subscribe( s => trackerClient.Send(s))
                .DisposeWith(SubscribesLifetime);

            // The first inactive app state invokes LeaveClassroomCommand, once. The TakeUntil
            // notifier ignores values until WaitingJoin is seen and then fires on the first other
            // state, such as InProgress, after which inactivity no longer forces a leave.
            appTrackingService.WhenAnyValue(x => x.CurrentState)
                .Where(x => !x.IsActive())
                .Take(1)
                .TakeUntil(this.WhenAnyValue(x => x.Schedule.Status.ParticipateState)
                    .SkipWhile(x => x != ParticipateState.WaitingJoin)
                    .Where(x => x != ParticipateState.WaitingJoin)
                    .Take(1))
                .Do(x => Logger.Debug("Invoking LeaveClassroomCommand due to AppState({State})", x))
                .Select(_ => Unit.Default)
                .InvokeCommand(LeaveClassroomCommand)
                .DisposeWith(SubscribesLifetime);

            const int pingIntervalSeconds = 10;
            var pingInterval = TimeSpan.FromSeconds(pingIntervalSeconds);
            // Interval first ticks at 10 s and Skip(1) drops that tick, so the first ping goes out
            // about 20 s after construction and then every 10 s.
            Observable.Interval(pingInterval)
                .Skip(1)
                .SubscribeOn(RxApp.TaskpoolScheduler)
                .Subscribe(a => trackerClient.Ping(pingInterval))
                .DisposeWith(SubscribesLifetime);

            // Submit outcome is reported once: the first state past Submitting
            // decides. Only Submitted counts as success, and any other state reports an error.
            this.WhenAnyValue(p => p.Schedule.Status.SubmitState)
                .Where(s => s > SubmitState.Submitting)
                .Take(1)
                .Select(s => s == SubmitState.Submitted)
                .Subscribe(async s => trackerClient.Send(s ? TrackerEventType.Completed : TrackerEventType.SubmitError))
                .DisposeWith(SubscribesLifetime);

            // Created once and never replaced, so after it completes, a later RequestJoinCommand
            // execution sends the request again but returns the earlier result at once.
            joinRequestTCS = new TaskCompletionSource<bool>();
            Lifetime.Add(Disposable.Create(() => { Interlocked.Exchange(ref joinRequestTCS, null); }));

            // Setting WaitingJoin first fires the StartCommand subscription. The result arrives
            // through joinRequestTCS: true on JoinPreGranted or JoinGranted, false on an error
            // response or JoinRejected.
            RequestJoinCommand = ReactiveCommand.CreateFromObservable( () => Observable.FromAsync( async () =>
            {
                 Schedule.Status.ParticipateState = ParticipateState.WaitingJoin;

                await trackerClient.Send(TrackerEventType.RequestJoin);

                return await joinRequestTCS.Task;
            }))
                .DisposeWith(Lifetime);

            // Shows a confirmation overlay. Confirm is handled once: it retries submission if the
            // previous submit failed and otherwise runs finalization.
            FinishByUserCommand = ReactiveCommand.CreateFromObservable(() => Observable.FromAsync(async () => {
                 var confirmOverlayVm = await overlayPresenterFactory()
                     .Show( () => {
                     var vm = confirmOverlayVmFactory();
                     vm.Title = Localize.WantToFinishTest;
                     vm.Description = Localize.ResultsWillBeUploaded + " " + Localize.CanSubmitResultsOnlyOnce;
                     vm.ConfirmButtonTitle = Localize.Yes;
                     vm.CancelButtonTitle = Localize.No;

                     vm.ConfirmCommand
                         .Take(1)
                         .Subscribe( async _ => {
                             if (Schedule.Status.SubmitState == SubmitState.SubmitError)
                                 await PerformSubmitResults();
                             else
                                 await PerformFinalization();
                         });

                     return Task.FromResult(vm);
                 });
            }))
                .DisposeWith(Lifetime);
        }

        /// <summary>
        /// An error arriving after a successful submit is ignored. TestAlreadySubmitted marks the
        /// test submitted and, if still waiting to join, rejects the join. Any other code sets
        /// ParticipateState to Error. A pending join request resolves to false in both cases.
        /// </summary>
        private Task TrackerHandler(TrackerErrorResponse error)
        {
            if (Schedule.Status.SubmitState == SubmitState.Submitted)
                return Task.CompletedTask;

            if (error.Error.Code == Campus.API.V2.RestClient.DTOs.ErrorCodes.TestAlreadySubmitted)
            {
                if (Schedule.Status.ParticipateState == ParticipateState.WaitingJoin)
                {
                    // Stops tracking, pings, the auto-leave and submit reporting before the state
                    // change, so JoinRejected triggers none of them; Lifetime subscriptions keep
                    // running.
                    SubscribesLifetime?.Dispose();
                    Schedule.Status.ParticipateState = ParticipateState.JoinRejected;
                }

                Schedule.Status.SubmitState = SubmitState.Submitted;
            }
            else
                Schedule.Status.ParticipateState = ParticipateState.Error;

            joinRequestTCS?.TrySetResult(false);

            return Task.CompletedTask;
        }
        /// <summary>
        /// Resolves the join request and drives ParticipateState from join info. The pre-grant
        /// timer is added to the passed lifetime.
        /// </summary>
        private async Task TrackerHandler(TrackerJoinInfoResponse resp, IClassroomTrackerClient trackerClient, CompositeDisposable lifetime)
        {
            switch (resp.EventType)
            {
                case JoinInfoType.JoinPreGranted:

                    joinRequestTCS?.TrySetResult(true);

                    // A missing or non-positive JoinAvailableIn falls back to one second. For
                    // example, 30 s resends after 30 s, while null or zero resends after 1 s.
                    var waitTime = resp.JoinAvailableIn ?? TimeSpan.Zero;

                    _joinPreGrantedTimer?.Dispose();
                    _joinPreGrantedTimer =
                        Observable
                            .Timer(waitTime > TimeSpan.Zero ? waitTime : TimeSpan.FromSeconds(1))
                            .Subscribe(async _ =>
                            {
                                var result = await trackerClient.Send(TrackerEventType.RequestJoin);

                                // A failed resend, where Send returns false, puts the session into
                                // the Error state.
                                if (!result)
                                {
                                    Schedule.Status.ParticipateState = ParticipateState.Error;
                                }
                            })
                            .DisposeWith(lifetime);
                    break;
                case JoinInfoType.JoinGranted:
                    // Task statuses up to WaitingForActivation mean the pending task has not
                    // completed yet, so a grant that follows a pre-grant leaves the earlier true
                    // result in place.
                    if (joinRequestTCS.Task.Status <= TaskStatus.WaitingForActivation)
                        joinRequestTCS?.TrySetResult(true);

                    Schedule.Status.ParticipateState = ParticipateState.InProgress;
                    break;
                case JoinInfoType.JoinRejected:
                    // Same ordering as the error path: subscriptions stop before ParticipateState
                    // becomes JoinRejected, and then the pending request resolves to false.
                    SubscribesLifetime?.Dispose();
                    Schedule.Status.ParticipateState = ParticipateState.JoinRejected;
                    joinRequestTCS?.TrySetResult(false);
                    break;
            }
        }

        /// <summary>
        /// Both sealed overrides are assigned once in the constructor and disposed with Lifetime.
        /// </summary>
        public sealed override ReactiveCommand<Unit, Unit> FinishByUserCommand { get; protected set; }
        public sealed override ReactiveCommand<Unit, bool> RequestJoinCommand { get; protected set; }
    }
}
