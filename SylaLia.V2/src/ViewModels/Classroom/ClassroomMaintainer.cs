/*
 * Runs one scheduled classroom session from join to result submission. The start command builds
 * the classroom event on the thread pool and navigates to it. Several ReactiveUI pipelines then
 * watch Schedule.Status and Schedule.TimeState: one tears the maintainer down on a failed end, one
 * runs mandatory finalization once time runs out, and others show a loading dialog and navigate to
 * the result screen. Finalization cleans up, waits for pending uploads or a watchdog, and submits
 * results. Interlocked flags let start, leave and finalization each run at most once per instance.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;
using ReactiveUI;
using Serilog;
using static SylaLia.V2.Constants;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Notifications;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.Services.Notifications;
using SylaLia.V2.Services.OverlayPresenter;
using SylaLia.V2.Services.PlatformServices;
using SylaLia.V2.Services.Time;
using Campus.Common.SharedHelpers.Resources;
using Campus.API.V2.RestClient.DTOs;
using static Campus.Common.SharedHelpers.Extensions.DefaultEx;
using static SylaLia.V2.TestsEx;

namespace SylaLia.V2.ViewModels.Classroom
{
    /// <summary>
    /// Base for schedule-specific maintainers. Subclasses supply FinishByUserCommand and
    /// RequestJoinCommand, while all shared state lives in Schedule.Status.
    /// </summary>
    public abstract class ClassroomMaintainer<TSchedule> : IClassroomMaintainer, IDisposable, INotificationHandler where TSchedule : IScheduleStatusItem
    {
        protected readonly ILogger Logger;

        private readonly IDialogService dialogService;
        private readonly INavigationService navigationService;

        /// <summary>
        /// Holds the id returned by a successful submit. While it is still the default Guid, final
        /// navigation is skipped.
        /// </summary>
        private Guid ResultId { get; set; }

        /// <summary>
        /// Counts FileUploadFailed submit errors; any other error sets it straight to 3. Leaving
        /// while in SubmitError is only allowed at 3 or more, so file-upload failures allow two
        /// retries before the user may leave.
        /// </summary>
        private int finalizationAttempt;
        /// <summary>
        /// The three 0/1 guard flags below are set with Interlocked.CompareExchange and are never
        /// reset here, so a second call on the same instance returns at once.
        /// </summary>
        private int _performingStart;
        private int _performingLeaving;
        private int _performingFinalization;

        /// <summary>
        /// Computed once in PerformFinalization and sent with every submit, so a retry reuses the
        /// same completion time.
        /// </summary>
        private DateTimeOffset _completedAt;
        /// <summary>
        /// Becomes true only through MandatoryFinalizationCommand and is passed as MandatoryEnded
        /// on submit.
        /// </summary>
        private bool _mandatoryEnded;

        /// <summary>
        /// Lifetime owns the commands, the suspend request, the notification handler and the scope
        /// disposer. SubscribesLifetime owns the state-reacting pipelines and is disposed first, so
        /// they stop before the rest is released.
        /// </summary>
        protected readonly CompositeDisposable Lifetime = new CompositeDisposable();
        protected readonly CompositeDisposable SubscribesLifetime = new CompositeDisposable();

        /// <summary>
        /// How long finalization waits for pending uploads before it warns the user and submits
        /// anyway.
        /// </summary>
        private readonly TimeSpan _pendingUserUploadWatchdogPeriod = TimeSpan.FromMinutes(4);

        public ClassroomMaintainer(
            TSchedule schedule,
            Func<TSchedule, IClassroomMaintainer, IClassroomEvent<TSchedule>> classroomEventFactory,
            INavigationService navigationService,
            ITimeService timeService,
            IDialogService dialogService,
            ILoadingDialog loadingDialog,
            AppStateMaintainer appStateMaintainer,
            NotificationCenter notificationCenter,
            Func<IOverlayPresenter> overlayPresenterFactory,
            Func<ConfirmOverlayVm> confirmOverlayVmFactory,
            IScopeDisposer scopeDisposer
            )
        {
            Logger = this.Logger();
            this.navigationService = navigationService;
            this.dialogService = dialogService;

            Lifetime.Add(Disposable.Create(() => Logger.Information("Lifetime dispose invoked")));
            
            // The returned handle is kept until Lifetime is disposed, so the external suspend
            // request lasts as long as the session.
            Lifetime.Add(appStateMaintainer.AddExternalSuspendRequest());

            notificationCenter.AddHandler(this);
            Lifetime.Add(Disposable.Create(() => notificationCenter.RemoveHandler(this)));
            
            Lifetime.Add(scopeDisposer);
            
            Schedule = schedule;
            // Every new maintainer starts from NotStarted, whatever state the schedule object
            // carried before.
            Schedule.Status.ParticipateState = ParticipateState.NotStarted;

            SubscribesLifetime.Add(Disposable.Create(() => Logger.Information("SubscribesLifetime dispose invoked")));

            // Runs when the session ends in a completed-or-error state other than Completed. It
            // drops the reactive subscriptions first, so the state change LeaveClassroom makes
            // does not re-enter them. Then it leaves, pauses briefly and disposes everything. The
            // pipeline below uses Take(1) before filtering out Completed, so if the first terminal
            // state is Completed, this never runs.
            async void DisposePipeline(ParticipateState _)
            {
                Logger.Information("ClassroomMaintainer dispose pipeline invoked");
                SubscribesLifetime?.Dispose();

                await LeaveClassroom();
                await Task.Delay(50);   // wait for Leave to abandon
                Dispose();
            }

            
            // sync dispose
            this
                .WhenAnyValue(p => p.Schedule.Status.ParticipateState)
                .Where(s => (s).IsCompletedOrError())
                .Take(1)
                .Where(s => s != ParticipateState.Completed)
                .LogInformation(Logger, s => $"ClassroomMaintainer dispose pipeline -> {nameof(ParticipateState)}: {s}")
                .Subscribe(DisposePipeline);

            StartCommand = ReactiveCommand
                .CreateFromObservable(() => Observable
                    .FromAsync(async () =>
                    {
                        Logger.Information("{Command} Invoked", nameof(StartCommand));

                        // CompareExchange returns the previous value. A result of 1 means a start
                        // is already running or done.
                        if (Interlocked.CompareExchange(
                            ref _performingStart, 1, 0) == 1)
                        {
                            return;
                        }

                        JoinedAt = timeService.Now;

                        DebugBenchmark.Dump("Join->ClassroomEvent resolve Start").Restart();
                        // Task.Run keeps the event factory off the main thread; the whole
                        // observable is subscribed on the main scheduler.
                        ClassroomEvent = await Task.Run(() => classroomEventFactory(schedule, this));

                        DebugBenchmark.Dump("ClassroomEvent resolve Start->NavigateToEvent").Restart();
                        await ClassroomEvent.NavigateToEvent();
                    })
                    .SubscribeOn(RxApp.MainThreadScheduler))
                .DisposeWith(Lifetime);
            
            // Leaving is allowed before joining (WaitingJoin), or when submission failed and
            // finalizationAttempt has reached 3. For example, after two FileUploadFailed errors
            // the count is 2 and leave stays disabled; a third failure makes it 3 and enables it.
            IObservable<bool> stoppedOrSubmitErrorMaximum = this
                .WhenAnyValue(
                    p1 => p1.Schedule.Status.ParticipateState,
                    p2 => p2.Schedule.Status.SubmitState)
                .Select(tuple =>
                    tuple.Item1 == ParticipateState.WaitingJoin
                    || tuple.Item2 == SubmitState.SubmitError && finalizationAttempt >= 3
                )
                .ObserveOn(RxApp.MainThreadScheduler);

            LeaveClassroomCommand = ReactiveCommand
                .CreateFromObservable(
                    () => Observable
                        .FromAsync(async () =>
                        {
                            // Before the session is joined there is nothing to lose, so the user
                            // leaves without a confirmation overlay.
                            if (Schedule.Status.ParticipateState == ParticipateState.WaitingJoin)
                            {
                                Schedule.Status.ParticipateState = ParticipateState.LeaveByUser;
                                return;
                            }

                            await overlayPresenterFactory()
                                .Show<ConfirmOverlayVm>(() =>
                                {
                                    var confirmVm = confirmOverlayVmFactory();
                                    confirmVm.Title = Localize.WantToLeaveTest;
                                    confirmVm.Description = Localize.ResultsWillNotSaved;
                                    confirmVm.ConfirmButtonTitle = Localize.Yes;
                                    confirmVm.CancelButtonTitle = Localize.No;

                                    // Only the confirm path changes state; cancel just closes the
                                    // overlay. Take(1) keeps repeated confirms from setting the
                                    // state again.
                                    confirmVm.ConfirmCommand
                                        .Take(1)
                                        .Subscribe(async _ =>
                                        {
                                            Schedule.Status.ParticipateState = ParticipateState.LeaveByUser;
                                        });

                                    return Task.FromResult(confirmVm);
                                });
                        }),
                    stoppedOrSubmitErrorMaximum);

            // Retry is enabled while Status.IsError is true.
            IObservable<bool> submitErrorMaximum = this
                .WhenAnyValue(p => p.Schedule.Status.IsError)
                .ObserveOn(RxApp.MainThreadScheduler);

            PerformRetryCommand = ReactiveCommand
                .CreateFromObservable(
                    () => Observable
                        .FromAsync(async () =>
                        {
                            Logger.Information("{Command} Invoked", nameof(PerformRetryCommand));
                            
                            // Retry only resubmits after a submit error; in any other submit state
                            // the command does nothing.
                            if (Schedule.Status.SubmitState != SubmitState.SubmitError)
                            {
                                return;
                            }

                            await PerformSubmitResults();
                        }),
                    submitErrorMaximum,
                    RxApp.MainThreadScheduler)
                .DisposeWith(Lifetime);

            // Once results are Submitted, this waits one second on the task pool and then asks the
            // event to navigate to the result view for ResultId.
            this
                .WhenAnyValue(p => p.Schedule.Status.SubmitState)
                .LogInformation(Logger, s => $"PerformFinalNavigation pipeline: {nameof(SubmitState)}: {s}")
                .Where(s => s == SubmitState.Submitted)
                .Delay(TimeSpan.FromMilliseconds(1000), RxApp.TaskpoolScheduler)
                .Subscribe(async x =>
                {
                    Logger.Information($"PerformFinalNavigation pipeline invoked: {nameof(SubmitState)} -> {x}");

                    // Both a result id and an event are needed to navigate, so this only logs the
                    // state and stops.
                    if (ResultId.IsDefaultStruct() || ClassroomEvent.IsDefault())
                    {
                        Logger.Information(
                            "{StateName}: something wrong happened. Potential culprits: ResultId-{ResultId}, ClassroomEvent.IsDefault-{ClassroomEvent}, ParticipateState-{ParticipateState}",
                            nameof(SubmitState),
                            ResultId,
                            ClassroomEvent.IsDefault(),
                            Schedule.Status.ParticipateState);
                        return;
                    }

                    Logger.Information("PerformFinalNavigation -> invoke");
                    await ClassroomEvent.PerformFinalNavigation(ResultId);
                })
                .DisposeWith(SubscribesLifetime);

            // The 200 ms throttle keeps a quick submit from flashing the loading dialog.
            // DistinctUntilChanged avoids repeated show or hide calls for the same value.
            this
                .WhenAnyValue(p => p.Schedule.Status.SubmitState)
                .Select(x => x == SubmitState.Submitting)
                .Throttle(TimeSpan.FromMilliseconds(200))
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe((bool val) =>
                {
                    if (val)
                    {
                        loadingDialog
                            .Show(Localize.PleaseWait);
                    }
                    else
                    {
                        loadingDialog
                            .Hide();
                    }
                })
                .DisposeWith(SubscribesLifetime);

            MandatoryFinalizationCommand = ReactiveCommand
                .CreateFromObservable(() => Observable
                    .FromAsync(async () =>
                    {
                        Logger.Information("{Command} Invoked", nameof(MandatoryFinalizationCommand));
                        
                        // Set before the alert so that the later submit reports MandatoryEnded
                        // even if the alert is slow to close.
                        _mandatoryEnded = true;

                        await dialogService
                            .DisplayAlert(
                                Localize.YouAreOutOfTime,
                                Localize.TestHasEnded,
                                Localize.Ok);

                        await PerformFinalization();
                    })
                    .SubscribeOn(RxApp.MainThreadScheduler))
                .DisposeWith(Lifetime);

            // Fires finalization automatically once the schedule time has passed while the user is
            // still active. The 1.5 s throttle lets the time and participate states settle, and
            // Take(1) makes it fire once.
            this
                .WhenAnyValue(p => p.Schedule.TimeState)
                .Where(ts =>
                    ts == ScheduleTimeState.HasPassed &&
                    (Schedule.Status.ParticipateState == ParticipateState.InProgress ||
                     Schedule.Status.ParticipateState == ParticipateState.AllQuestionsAnswered))
                .Throttle(TimeSpan.FromSeconds(1.5), RxApp.TaskpoolScheduler)
                .Select(_ => Unit.Default)
                .Take(1)
                .InvokeCommand(this, x => x.MandatoryFinalizationCommand)
                .DisposeWith(SubscribesLifetime);
        }

        /// <summary>
        /// Exposed as IScheduleStatusItem though the constructor receives a TSchedule.
        /// </summary>
        public IScheduleStatusItem Schedule { get; }

        public IClassroomEvent<TSchedule> ClassroomEvent { get; private set; }

        #region Commands

        public ReactiveCommand<Unit, Unit> LeaveClassroomCommand { get; protected set; }

        protected ReactiveCommand<Unit, Unit> StartCommand { get; }

        public ReactiveCommand<Unit, Unit> PerformRetryCommand { get; }

        public ReactiveCommand<Unit, Unit> MandatoryFinalizationCommand { get; }

        public abstract ReactiveCommand<Unit, Unit> FinishByUserCommand { get; protected set; }
        public abstract ReactiveCommand<Unit, bool> RequestJoinCommand { get; protected set; }

        #endregion Commands

        public DateTimeOffset JoinedAt { get; private set; }

        /// <summary>
        /// Subscriptions go first so no pipeline reacts while Lifetime releases commands, the
        /// handler and the scope.
        /// </summary>
        public void Dispose()
        {
            Logger.Information("disposing invoked");
            SubscribesLifetime?.Dispose();
            Lifetime?.Dispose();
            Logger.Information("is disposed");
        }

        protected virtual async Task LeaveClassroom()
        {
            Logger.Information("{Method} Invoked", nameof(LeaveClassroom));

            // The same at-most-once guard as for start, here for leaving.
            if (Interlocked.CompareExchange(
                    ref _performingLeaving, 1, 0) == 1)
            {
                return;
            }
            
            // An active or waiting session falls back to NotStarted. Terminal states such as Error
            // or LeaveByUser are kept, so the dispose pipeline's trigger is not overwritten.
            Schedule.Status.ParticipateState = Schedule.Status.ParticipateState switch
            {
                ParticipateState.WaitingJoin => ParticipateState.NotStarted,
                ParticipateState.InProgress => ParticipateState.NotStarted,
                _ => Schedule.Status.ParticipateState,
            };
            
            // Navigate returns a task that yields another task; the first await issues the
            // removal, the second waits for it to finish.
            await await navigationService.Navigate<IClassroomEvent<TSchedule>>(NavigationRequest<IClassroomEvent<TSchedule>>.Remove());
        }

        

        /// <summary>
        /// When time info exists and the full duration exceeds the time left, the completion time
        /// is backdated by the time left. Example: EndTime 12:00, TimePeriodToEnd 10 min, Duration
        /// 60 min gives 11:50. Otherwise EndTime is used.
        /// </summary>
        protected virtual DateTimeOffset CalcCompletedAt()
        {
            if (!Schedule.TimeInfo.IsDefault()&& Schedule.Duration > Schedule.TimeInfo.TimePeriodToEnd)
            {
                return Schedule.EndTime.Subtract(Schedule.TimeInfo.TimePeriodToEnd);
            }
            return Schedule.EndTime;
        }

        protected virtual async Task PerformFinalization()
        {
            if (Interlocked.CompareExchange(ref _performingFinalization, 1, 0) == 1)
            {
                return;
            }

            try
            {
                // Computed before the null check, so _completedAt is set even when no submit
                // follows.
                _completedAt = CalcCompletedAt();

                // With no event, start never completed. The method returns without submitting, and
                // the guard flag stays set, so later finalization calls also do nothing.
                if (ClassroomEvent is null)
                {
                    Logger.Warning("ClassroomEvent is null in PerformFinalization()");
                    return;
                }
                
                await ClassroomEvent.PerformCleanup();
                Logger.Information("ClassroomEvent.PerformCleanup -> completed");
                
                Logger.Information("IsPendingUserUpload -> {Value}", ClassroomEvent.IsPendingUserUpload);
                
                // Waits for whichever comes first: pending uploads finishing, or the 4-minute
                // watchdog. The watchdog shows an alert it does not await, then submission goes
                // ahead with uploads still pending.
                if (ClassroomEvent.IsPendingUserUpload)
                {
                    await this
                        .WhenAnyValue(p => p.ClassroomEvent.IsPendingUserUpload)
                        .Where(b => b == false)
                            .Select(_ => Unit.Default)
                        .Merge(Observable
                            .Timer(_pendingUserUploadWatchdogPeriod)
                                .Select(_ =>
                                {
                                    dialogService.DisplayAlert(
                                        Localize.NotAllAttachmentsWereUploaded,
                                        "",
                                        Localize.Ok);
                                    return Unit.Default;
                                })
                            )
                        .Take(1)
                        .GetAwaiter();
                }
                
                Logger.Information("{Place} -> invoke", nameof(PerformSubmitResults));
                await PerformSubmitResults();
            }
            catch (Exception e)
            {
                // Any failure during cleanup, waiting or submit marks the whole session as Error.
                LoggerEx.Error(Logger, e, nameof(PerformFinalization));
                Schedule.Status.ParticipateState = ParticipateState.Error;
            }
        }

        protected async Task PerformSubmitResults()
        {
            // Submitting drives the throttled loading-dialog pipeline until the state changes
            // again.
            Schedule.Status.SubmitState = SubmitState.Submitting;

            try
            {
                // The error callback may run while the call is in flight. It sets SubmitError,
                // which enables retry, and shows the service's message or a generic one.
                var resultId = await ClassroomEvent.PerformSubmitResults(new SubmitResultParameter
                    {
                        CompletedAt = _completedAt, 
                        MandatoryEnded = _mandatoryEnded
                    }, async error =>
                {
                    if (error == ErrorCodes.FileUploadFailed)
                    {
                        finalizationAttempt++;
                    }
                    else
                    {
                        finalizationAttempt = 3;
                    }

                    Schedule.Status.SubmitState = SubmitState.SubmitError;
                    var errorMessage = error.GetUserMessage();
                    await dialogService.DisplayAlert(
                        errorMessage ?? Localize.TestWasntUploaded,
                        string.Empty,
                        Localize.Ok,
                        string.Empty);
                });

                ResultId = resultId;
                Logger.Information("{Place} -> ResultId {Value}", nameof(PerformSubmitResults), ResultId);

                // Only a non-default id counts as success. Completed is set before Submitted, so
                // the dispose pipeline sees Completed and stays idle, and Submitted then starts
                // final navigation. A default id leaves the states as they are, including any
                // SubmitError set by the callback.
                if (!ResultId.IsDefaultStruct())
                {
                    Schedule.Status.ParticipateState = ParticipateState.Completed;
                    Schedule.Status.SubmitState = SubmitState.Submitted;
                }
            }
            catch (Exception e)
            {
                LoggerEx.Error(Logger, e, nameof(PerformSubmitResults));
                // An exception is treated like a reported error: SubmitError lets the user retry.
                Schedule.Status.SubmitState = SubmitState.SubmitError;
                Logger.Debug("SubmitState: {Value}", Schedule.Status.SubmitState);
            }

            Logger.Information("{Place} -> {Value}", nameof(PerformSubmitResults), Schedule.Status);
            
        }

        /// <summary>
        /// Every incoming push notification is dismissed while a session is being maintained.
        /// </summary>
        public bool ShouldDismissNotification(PushNotificationData notification)
        {
            return true;
        }

        private Unit HandleAttachmentsUploadingTimeout(long _)
        {
            dialogService.DisplayAlert(Localize.NotAllAttachmentsWereUploaded, "", Localize.Ok);
            return Unit.Default;
        }
    }
}
