/*
 * Fields come from EventGradeData through ValidateWith. The constructor then builds
 * OpenDetailsCommand and passes the finished item to visitUpdater.Update. The command runs on the
 * task pool: it looks up the schedule item by ScheduleId, records a visit, and then branches on
 * EventType. Event types other than homework and test only record the visit. Refresh signals
 * whenever FinalGradeRating changes.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;

using SylaLia.V2.ItemsSources;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.Services.Schedule;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels
{
    /// <summary>
    /// One graded event; opening it goes to homework details or test results, or warns about an
    /// absence.
    /// </summary>
    public class EventGradeItemVm : BaseItemVm, IVmFor<EventGradeData>, IWidgetItem, IVisitUpdatableItem, IStartTimeItem
    {
        public EventGradeItemVm(EventGradeData gradeData,
                                IScheduleEventDataAdaptor scheduleEventDataAdaptor,
                                Func<ScheduleEventData, IScheduleTimeItem> scheduleItemVmFactory,
                                IVisitUpdater visitUpdater,
                                IUserScheduleSource fullScheduleSource,
                                IDialogService dialogService)
        {
            ValidateWith(gradeData);

            OpenDetailsCommand = ReactiveCommand.CreateFromObservable(() => Observable.FromAsync(async () =>
            {
                var scheduleItem = await fullScheduleSource.FindByKeyAsync(ScheduleId);

                // Uses Mark from the constructor's gradeData, not from later ValidateWith data. A
                // zero or negative mark with a recorded absence shows the alert and returns before
                // any visit is recorded.
                if (gradeData.Mark <= 0 && scheduleItem is ISchedulePresenceItem hpi && hpi.WasAbsent)
                {
                    await dialogService.DisplayAlert(Localize.YouAbsentedTest, string.Empty, Localize.Done, "");
                    return;
                }

                visitUpdater.Visit(this);

                switch (EventType) {
                    case ScheduleEventType.Homework:

                        // A schedule item found in the user's schedule opens its own details.
                        // Otherwise the event is fetched through the adaptor and wrapped by the
                        // factory, and nothing opens if either step yields nothing.
                        if (scheduleItem is not null)
                        {
                            await scheduleItem.OpenDetailsCommand.Execute();
                        }
                        else
                        {
                            var schedule = await scheduleEventDataAdaptor.Get(EventType, ScheduleId);

                            if (!schedule.IsDefault())
                            {
                                var scheduleVm = scheduleItemVmFactory(schedule);

                                if (scheduleVm is not null)
                                {
                                    await scheduleVm.OpenDetailsCommand.Execute();
                                }
                            }
                        }

                        break;

                    case ScheduleEventType.Test:

                        // Double await: Navigate's task yields the task that produces the page
                        // view model.
                        var page = await await NavigationService.Navigate<TestResultsPageVm>(NavigationRequest<TestResultsPageVm>.Push());

                        // Without a found schedule item the page gets only ScheduleId, otherwise
                        // the item itself; TestResultId is set in both cases.
                        if (scheduleItem.IsDefault())
                        {
                            page.ScheduleId = ScheduleId;
                        }
                        else
                        {
                            page.Schedule = scheduleItem;
                        }

                        page.TestResultId = AppliedEventId;

                        break;
                    default:
                        break;
                }
            }, RxApp.TaskpoolScheduler).SubscribeOn(RxApp.TaskpoolScheduler));

            // Runs last, once ValidateWith has filled the fields and the command exists.
            visitUpdater.Update(this);
        }

        public Guid AppliedEventId { get; set; }

        public Guid ScheduleId { get; set; }

        [Reactive]
        public String FinalGradeRating { get; private set; }

        public Double ScoreProgress { get; private set; }

        public DateTimeOffset StartTime { get; set; }

        public DateTimeOffset EndTime { get; set; }

        public GradeType GradeType { get; private set; }

        public ScheduleEventType EventType { get; private set; }

        public Boolean IsPublished { get; private set; }

        public WidgetType WidgetType => WidgetType.Grade;

        /// <summary>
        /// WhenAnyValue also emits the current value on subscription, so each subscriber gets one
        /// signal straight away.
        /// </summary>
        public IObservable<Unit> Refresh => this.WhenAnyValue(p => p.FinalGradeRating).ToSignal();

        [Reactive]
        public Boolean IsVisited { get; set; }

        public String SubjectName { get; set; }

        public String EventName { get; set; }

        public String TeacherName { get; set; }

        public ScheduleType Type { get; private set; }

        public void ValidateWith(EventGradeData data)
        {
            // Default data returns quietly and leaves every property at its default, whereas the
            // course item view model throws in this case.
            if (data.IsDefault())
                return;

            Id = data.Id;
            AppliedEventId = data.AppliedEventId;
            ScheduleId = data.EventId;
            IsPublished = data.IsPublished;
            FinalGradeRating = data.Grade;
            // The cast drops any fraction before dividing, so a mark of 87.6 gives 0.87.
            ScoreProgress = (int)data.Mark / 100d;
            GradeType = data.Type;
            EventType = data.EventType;
            StartTime = data.BeginTime;
            EndTime = data.EndTime;
            SubjectName = data.SubjectName;
            EventName = data.EventName;
            Type = data.ScheduleType;
        }
    }
}
