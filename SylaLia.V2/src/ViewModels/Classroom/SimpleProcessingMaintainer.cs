/*
 * Runs a test classroom session whose schedule may have a flexible start. Joining marks the
 * schedule in progress, which fires the base StartCommand once and, for flexible-start schedules,
 * records the start; disposing Lifetime resets that start. Finishing asks for confirmation in an
 * overlay and runs PerformFinalization only when the user confirms. CalcCompletedAt derives the
 * completion time from the recorded start when the allowed interval is longer than the time left.
 */
using System;
using System.Reactive.Linq;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Models.Schedule;
using Campus.API.V2.RestClient.DTOs.Schedule;
using ReactiveUI;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Disposables;
using SylaLia.V2.Services;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.Services.Notifications;
using SylaLia.V2.Services.OverlayPresenter;
using SylaLia.V2.Services.PlatformServices;
using SylaLia.V2.Services.Time;

namespace SylaLia.V2.ViewModels.Classroom
{
    public sealed class  SimpleProcessingMaintainer : ClassroomMaintainer<TestItemVm>
    {
        #region Private properties

        /// <summary>
        /// Null when the schedule does not implement the flexible-start interface, so each use is
        /// guarded.
        /// </summary>
        private IFlexibleStartScheduleItem FlexibleStartScheduleItem => Schedule as IFlexibleStartScheduleItem;

        #endregion
        #region Override Properties
        public override ReactiveCommand<Unit, Unit> FinishByUserCommand { get; protected set; }

        public override ReactiveCommand<Unit, bool> RequestJoinCommand { get; protected set; }

        #endregion
        #region Constructor

        public SimpleProcessingMaintainer(TestItemVm schedule, Func<TestItemVm, IClassroomMaintainer, IClassroomEvent<TestItemVm>> classroomEventFactory, INavigationService navigationService, ITimeService timeService, IDialogService dialogService, ILoadingDialog loadingDialog, AppStateMaintainer appStateMaintainer, Func<IOverlayPresenter> overlayPresenterFactory, NotificationCenter notificationCenter, Func<ConfirmOverlayVm> confirmOverlayVmFactory, IScopeDisposer scopeDisposer)
            : base(schedule, classroomEventFactory, navigationService, timeService, dialogService, loadingDialog, appStateMaintainer, notificationCenter, overlayPresenterFactory, confirmOverlayVmFactory, scopeDisposer)
        {
            // Each new maintainer sets the submission state back to Intact before any command can
            // run.
            Schedule.Status.SubmitState = SubmitState.Intact;

            // Take(1) runs StartCommand only on the first switch to InProgress, even if the state
            // is set again later; the subscription ends with Lifetime.
            this.WhenAnyValue(p => p.Schedule.Status.ParticipateState)
                .Where(x => x == ParticipateState.InProgress)
                .Take(1)
                .Select(x => Unit.Default)
                .InvokeCommand(StartCommand)
                .DisposeWith(Lifetime);

            RequestJoinCommand = ReactiveCommand.Create(() =>
            {
                // Setting this state is what triggers StartCommand through the subscription above.
                Schedule.Status.ParticipateState = ParticipateState.InProgress;
                if (FlexibleStartScheduleItem.IsNotDefault())
                {
                    FlexibleStartScheduleItem.Start();
                }
                return true;
            });

            // Finishing is disabled while PerformRetryCommand can execute, and that availability
            // is observed on the main thread.
            FinishByUserCommand = ReactiveCommand.CreateFromObservable(
                () => Observable.FromAsync(async () =>
                {
                    await overlayPresenterFactory().Show(() =>
                    {
                        var confirmOverlayVm = confirmOverlayVmFactory();
                        confirmOverlayVm.Title = Localize.WantToFinishTest;
                        // The only-once warning is appended for every schedule type except Mock.
                        confirmOverlayVm.Description = $"{Localize.ResultsWillBeUploaded}{(!Schedule.Type.Is(CommonScheduleType.Mock) ? $" {Localize.CanSubmitResultsOnlyOnce}" : string.Empty)}";
                        confirmOverlayVm.ConfirmButtonTitle = Localize.Yes;
                        confirmOverlayVm.CancelButtonTitle = Localize.No;
                        // Take(1) lets this overlay start at most one finalization, even if
                        // confirm fires again.
                        confirmOverlayVm.ConfirmCommand.Take(1).Subscribe(async _ => await PerformFinalization());
                        return Task.FromResult(confirmOverlayVm);
                    });
                }), PerformRetryCommand.CanExecute.Select((b) => !b).ObserveOn(RxApp.MainThreadScheduler));

            // On disposal the flexible start is reset, so the schedule item does not keep this
            // session's start time.
            Lifetime.Add(Disposable.Create(() =>
            {
                if (FlexibleStartScheduleItem.IsNotDefault())
                {
                    FlexibleStartScheduleItem.Reset();
                }
            }));
        }

        #endregion
        #region Override Methods

        protected override DateTimeOffset CalcCompletedAt()
        {
            // Needs a recorded start and an allowed interval longer than the time left to end;
            // otherwise the current time is returned.
            if (FlexibleStartScheduleItem?.StartedTime.HasValue == true &&
                Schedule.TimeInfo.IsNotDefault() &&
                Schedule.ParticipateInterval > Schedule.TimeInfo.TimePeriodToEnd)
            {
                var startTime = FlexibleStartScheduleItem.StartedTime.Value;
                // Example: a 60 min interval with 15 min left to end gives start + 45 min, and the
                // margin below makes it start + 45 min 2 s.
                var completedTime = startTime
                    .Add(Schedule.ParticipateInterval)
                    .Subtract(Schedule.TimeInfo.TimePeriodToEnd);

                return completedTime.Add(TimeSpan.FromSeconds(2D));
            }

            return DateTimeOffset.Now;
        }

        #endregion
    }
}
