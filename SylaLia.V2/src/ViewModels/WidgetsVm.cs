/*
 * Turns schedule events and grades into a sorted list of dashboard widget cards, one per widget
 * type. The constructor first creates the navigation commands, then subscribes a DynamicData
 * pipeline. Schedule events that have not ended are batched and merged with the grades stream.
 * Placeholder items for Test, Lesson, Homework and Grade are added at the start, so each group,
 * and its card, exists before any data arrives. Default items and Ignore-typed items are dropped.
 * The remaining items are grouped by WidgetType, and each group is turned into a card by
 * WidgetVmFactory.
 */
using SylaLia.V2.ItemsSources;
using SylaLia.V2.Services;
using DynamicData;
using DynamicData.Binding;
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ReactiveUI;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Schedule;
using Splat;

namespace SylaLia.V2.ViewModels
{
    public class WidgetsVm : FactoryVm
    {
        /// <summary>
        /// Assigned by Bind in the constructor; its contents are changed only through the main
        /// thread scheduler.
        /// </summary>
        private ReadOnlyObservableCollection<IWidget> items;

        /// <summary>
        /// The commands must be assigned before the pipeline is subscribed, because WidgetVmFactory
        /// reads them when it builds each card.
        /// </summary>
        public WidgetsVm(IScheduleIntervalSource scheduleSource,
            Func<DateTimeInterval, IGradesIntervalSource> eventsGradesSourceFactory)
        {
            NavigateToTestsCommand = NavigationService.CreatePushCommand<IScheduleEventsList, TestsVm>();

            NavigateToGradesCommand = NavigationService.CreatePushCommand<AverageGradesListVm>();

            NavigateToHomeworksCommand = NavigationService.CreatePushCommand<HomeworksVm>();

            NavigateToLessonsCommand = NavigationService.CreatePushCommand<IScheduleEventsList, LessonsVm>();

            // Grades are polled over the same interval as the schedule source.
            var eventsGradesSource = eventsGradesSourceFactory(IScheduleIntervalSource.PollingInterval);

            // Only events that have not yet ended become widget items.
            scheduleSource.Source.Connect().Filter(vm => vm.EndTime.IsInFuture())
                .Batch(TimeSpan.FromMilliseconds(250), RxApp.TaskpoolScheduler)
                .Cast<IScheduleTimeItem, Guid, IWidgetItem>(i => i)
                .StartWithItem(WidgetGroupInitializer.Test, WidgetGroupInitializer.Test.Key)
                .StartWithItem(WidgetGroupInitializer.Lesson, WidgetGroupInitializer.Lesson.Key)
                .StartWithItem(WidgetGroupInitializer.Homework, WidgetGroupInitializer.Homework.Key)
                .Merge(eventsGradesSource.Source.Cast(i => (IWidgetItem)i)
                    .StartWithItem(WidgetGroupInitializer.Grade, WidgetGroupInitializer.Grade.Key))
                .Filter(x => !x.IsDefault() && x.WidgetType != WidgetType.Ignore)
                .Batch(TimeSpan.FromMilliseconds(1000), RxApp.TaskpoolScheduler)
                .Group(x => x.WidgetType)
                .Transform(WidgetVmFactory)
                .Sort(SortExpressionComparer<IWidget>.Ascending(i => i.Type), SortOptimisations.None, 100)
                .SubscribeOn(RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out items)
                .Subscribe();
        }

        /// <summary>
        /// Picks the card type, item filter, sort order and target list for one group; the cast to
        /// each item type must match the group key.
        /// </summary>
        private IWidget WidgetVmFactory(IGroup<IWidgetItem, Guid, WidgetType> groupCnx)
        {
            // Any key without an arm yields a null card; Ignore never reaches this point because
            // the earlier filter removes it. Each card applies its own filter on top of the group,
            // so the Grade card shows only published grades, even though unpublished ones are
            // still grouped.
            return groupCnx.Key switch
            {
                WidgetType.Test =>
                new TestsWidgetVm(groupCnx,
                    item => !item.Type.Is(CommonScheduleType.DropIn) && item.TimeState.IsInFutureOrLivePeriod(),
                    SortExpressionComparer<TestItemVm>.Ascending(item => item.StartTime),
                    NavigateToTestsCommand),
                WidgetType.Lesson =>
                new LessonsWidgetVm(groupCnx,
                    item => true,
                    SortExpressionComparer<LessonItemVm>.Ascending(item => item.StartTime),
                    NavigateToLessonsCommand),
                WidgetType.Homework =>
                new HomeworksWidgetVm(groupCnx,
                    item => true,
                    SortExpressionComparer<HomeworkItemVm>.Ascending(item => item.EndTime),
                    NavigateToHomeworksCommand),
                WidgetType.Grade =>
                new GradesWidgetVm(groupCnx,
                    item => item.IsPublished,
                    SortExpressionComparer<EventGradeItemVm>.Ascending(item => item.StartTime),
                    NavigateToGradesCommand),
                _ => (IWidget)null,
            };
        }

        /// <summary>
        /// Holds at most one card per widget type, sorted ascending by Type. The two batching
        /// stages delay updates by up to about 1.25 seconds.
        /// </summary>
        public ReadOnlyObservableCollection<IWidget> Items => items;

        public ReactiveCommand<Unit, Unit> NavigateToTestsCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToGradesCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToHomeworksCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToLessonsCommand { get; }
    }
}
