/*
 * Loads one student's grades for one subject, turns them into item view models and shows them
 * grouped by day, filtered by the selected type tab and an optional schedule filter. A non-default
 * SubjectId, or a finished retry, runs LoadGradesCommand, which calls LoadGrades, then
 * LoadAllGrades, then ValidateWith. That path adds items to itemsSource and picks a tab. Tab
 * changes and the filter overlay both replace Filter. Each Filter becomes a predicate that feeds
 * the cache pipeline, and State reports loading, error or up-to-date.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.ItemsSources;
using SylaLia.V2.Models;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.V2.Services.OverlayPresenter;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels
{
    public class SubjectGradesVm : FactoryVm, ILoadingVm, IIntervalLoadingState
    {
        /// <summary>
        /// Keyed by item Id, so reloading a grade with the same Id replaces it instead of
        /// duplicating it.
        /// </summary>
        private readonly SourceCache<EventGradeItemVm, Guid> itemsSource = new SourceCache<EventGradeItemVm, Guid>(x => x.Id);

        private readonly Func<EventGradeData, EventGradeItemVm> gradeVmFactory;
        private readonly ICachedItemsProvider<Guid, TeacherParticipantData> teachersProvider;
        private readonly IGradeService gradeService;
        private readonly IUserScheduleSource scheduleSource;
        private readonly IProfileVm profile;
        /// <summary>
        /// Filled on the main thread by the Bind call in the constructor.
        /// </summary>
        private readonly ReadOnlyObservableCollection<DailyItemsGroup<EventGradeItemVm>> items;
        [Reactive] public LoadingDataState LoadingDataState { get; set; }

        public ReactiveCommand<Unit, Unit> RetryCommand { get; }

        [Reactive] public int SelectedTabIndex { get; set; }

        public ReadOnlyObservableCollection<DailyItemsGroup<EventGradeItemVm>> Items => items;

        [ObservableAsProperty] public string PageTitle { get; }

        [Reactive] public Guid SubjectId { get; set; }

        /// <summary>
        /// Written by tab selection and by the filter overlay; each write after construction
        /// becomes a new item predicate.
        /// </summary>
        [Reactive] private ScheduleFilter Filter { get; set; }

        private ScheduleFilter DefaultFilter { get; }

        public ScheduleTypeItem[] TypeItems { get; }

        [ObservableAsProperty] private ScheduleEventType SelectedScheduleType { get; }

        private ReactiveCommand<Unit, Unit> LoadGradesCommand { get; }

        public ReactiveCommand<Unit, ScheduleFilter> ShowFilterCommand { get; }

        public IObservable<IntervalLoadingState> StateCnx => this.WhenAnyValue(p => p.State);

        [Reactive] public IntervalLoadingState State { get; set; }

        public SubjectGradesVm(IGradeService gradeService,
                               IUserScheduleSource scheduleSource,
                               Func<EventGradeData, EventGradeItemVm> gradeVmFactory,
                               Func<ScheduleFilter, ScheduleFilter, ScheduleFilterOverlayVm> filterVmFactory,
                               ICachedItemsProvider<Guid, SubjectData> subjectsProvider,
                               ICachedItemsProvider<Guid, TeacherParticipantData> teachersProvider,
                               IOverlayPresenter overlayPresenter,
                               IProfileVm profile)
        {
            Filter = DefaultFilter = ScheduleFilter.Default;
            this.gradeService = gradeService;
            this.scheduleSource = scheduleSource;
            this.gradeVmFactory = gradeVmFactory;
            this.teachersProvider = teachersProvider;
            this.profile = profile;

            // Replays its last predicate because predicates are pushed during construction, before
            // the items pipeline subscribes; without replay the pipeline would miss them.
            var predicateChange = new ReplaySubject<Func<EventGradeItemVm, bool>>();
            // Skips the value Filter holds at subscription, so the first predicate comes from the
            // tab-driven write below.
            this.WhenAnyValue(x => x.Filter)
                .Skip(1)
                .Select(BuildPredicate)
                .Subscribe(predicateChange)
                .DisposeWith(Lifetime);

            // Array order defines tab indices: 0 is Test, 1 is Lesson, 2 is Homework.
            TypeItems = new[]
            {
                new ScheduleTypeItem(ScheduleEventType.Test),
                new ScheduleTypeItem(ScheduleEventType.Lesson),
                new ScheduleTypeItem(ScheduleEventType.Homework)
            };
            // Out-of-range indices such as -1 are dropped, so SelectedScheduleType keeps its last
            // valid type.
            this.WhenAnyValue(x => x.SelectedTabIndex)
                .Where(x => x >= 0 && x < TypeItems.Length)
                .Select(x => TypeItems[x].Type)
                .ToPropertyEx(this, x => x.SelectedScheduleType, scheduler: null);

            // Derives the filter for the current tab from the current Filter, so the subtype
            // follows the selected tab.
            this.WhenAnyValue(x => x.SelectedScheduleType)
                .Select(x => Filter.WithSubtype((CommonScheduleType)x.Convert()))
                .Subscribe(x => Filter = x);

            LoadGradesCommand = ReactiveCommand.CreateFromTask(LoadGrades);

            // Opens the filter overlay with the current Filter and a default filter narrowed to
            // the current tab and subject. It waits for the first hiding signal and emits the
            // overlay's ChangedFilter; Switch flattens the nested observable.
            ShowFilterCommand = ReactiveCommand.CreateFromObservable(() => Observable.FromAsync(() => overlayPresenter
                .Show(() => Task.Run(()
                            => filterVmFactory(Filter, DefaultFilter.WithSubtype((CommonScheduleType)SelectedScheduleType.Convert())
                                .WithSubjectId(SubjectId)))))
                .Select(x => x.HidingSignal.Take(1).Select(_ => x.ChangedFilter))
                .Switch());
            // A default-valued result is ignored, so Filter is left unchanged.
            ShowFilterCommand.Where(x => !x.IsDefaultStruct())
                .Subscribe(x => Filter = x)
                .DisposeWith(Lifetime);

            // Falls back to the localized empty-subject text when the subject is not in the cache.
            this.WhenAnyValue(x => x.SubjectId)
                .Where(x => !x.IsDefaultStruct())
                .Select(subjectsProvider.GetByKey)
                .Select(x => x?.Name ?? Localize.EmptySubject)
                .ToPropertyEx(this, x => x.PageTitle, scheduler: null);

            // Executable only while State is Error; its completion after one second is what
            // triggers the reload below.
            RetryCommand = ReactiveCommand.CreateFromTask(() => Task.Delay(1000) ,StateCnx.Select(x => x == IntervalLoadingState.Error));

            // StartWith lets a load run as soon as the first non-default SubjectId arrives. After
            // that, each new subject or finished retry invokes LoadGradesCommand with the current
            // SubjectId.
            this.WhenAnyValue(x => x.SubjectId)
                .Where(x => !x.IsDefaultStruct()).Select(_=> Unit.Default)
                .CombineLatest(RetryCommand.StartWith(Unit.Default), (u1, u2) => Unit.Default)
                .InvokeCommand(LoadGradesCommand)
                .DisposeWith(Lifetime);

            // Cache changes are buffered for 250 ms on the task pool and filtered by the latest
            // predicate. The result is kept as an intermediate cache whose count drives the
            // loading state.
            var itemsCnx = itemsSource.Connect()
                .SubscribeOn(RxApp.TaskpoolScheduler)
                .Batch(TimeSpan.FromMilliseconds(250), RxApp.TaskpoolScheduler)
                .Filter(predicateChange)
                .AsObservableCache();
                       
            // Groups filtered items by day and sorts the groups by ascending date. It then binds
            // them on the main thread, with 100 as the reset threshold, and disposes groups as
            // they are removed.
            itemsCnx.Connect()
                .Group(DailyItemsGroup<EventGradeItemVm>.Grouping)
                .Transform(DailyItemsGroup<EventGradeItemVm>.Factory)
                .Sort(SortExpressionComparer<DailyItemsGroup<EventGradeItemVm>>.Ascending(i => i.Date), SortOptimisations.None, 100)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out items, 100)
                .DisposeMany()
                .SubscribeWithErrorLogging()
                .DisposeWith(Lifetime);

            // Emits only when the collection switches between empty and non-empty.
            this.WireUpLoadingState(Connection, this, itemsCnx.CountChanged.Select(x => x > 0).DistinctUntilChanged())
                .DisposeWith(Lifetime);
        }

        private async Task LoadGrades()
        {
            try
            {
                // Any exception, including one thrown by ValidateWith, ends in the Error state,
                // which in turn enables RetryCommand.
                State = IntervalLoadingState.Loading;
                var grades2 = await LoadAllGrades(SubjectId);

                if (grades2.IsFaulted)
                {
                    State = IntervalLoadingState.Error;
                    return;
                }

                // Set before items are added, so the state is Actual even when the subject has no
                // grades.
                State = IntervalLoadingState.Actual;
                ValidateWith(grades2.Items);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                State = IntervalLoadingState.Error;
            }
        }


        /// <summary>
        /// Requests grades for this one subject and for the profile's RoleId as the only student.
        /// </summary>
        private async Task<IntervalItemsResult<EventGradeData>> LoadAllGrades(Guid subjectId)
        {
            var request = new GetStudentGradesRequest
            {
                SubjectIds = new[] {subjectId},
                StudentIds = new[] { profile.RoleId }
            };
            var result = await ApiHandler.TryRequestAsync(ct => gradeService.GetStudentGrades(request, ct));
            if (!result.IsSuccessful)
            {
                result.LogErrors();
                // The interval is Empty because grades are requested for all time, not for a date
                // range.
                return IntervalItemsResult<EventGradeData>.Faulted(DateTimeInterval.Empty);
            }

            // Only the first student's first subject entry is used; a missing result yields null
            // items, which ValidateWith ignores.
            var res = result.Result?.FirstOrDefault();
            return IntervalItemsResult<EventGradeData>.FromItems(DateTimeInterval.Empty, res?.SubjectGrades.FirstOrDefault()?.AppliedEventsGrades);
        }

        private void ValidateWith(IEnumerable<EventGradeData> grades)
        {
            if (grades == null)
            {
                return;
            }

            // View models are built in parallel, and each one starts its own teacher lookup.
            var list = grades.AsParallel()
                             .Select(x => Supplement(gradeVmFactory(x)))
                             .ToArray();
            // Runs before items reach the cache, so the tab predicate is usually in place before
            // the first 250 ms batch is filtered.
            SelectNonEmptyTab(list);

            itemsSource.AddOrUpdate(list);
        }

        private void SelectNonEmptyTab(EventGradeItemVm[] grades)
        {
            // Checks tabs from last to first. For example, grades of types Lesson and Test select
            // Lesson, which is index 1. When no tab matches, index 0 is used.
            var defaultTab = TypeItems.AsEnumerable().Reverse().FirstOrDefault(tab => grades.Any(x => x.EventType == tab.Type));
            SelectedTabIndex = defaultTab.IsDefault() ? 0 : TypeItems.IndexOf(defaultTab);
        }

        /// <summary>
        /// Grade endpoint doesn't return any information about teacher.
        /// We have to get it from the schedule endpoint
        /// </summary>
        private EventGradeItemVm Supplement(EventGradeItemVm vm)
        {
            // Runs without being awaited, so the view model is returned at once and TeacherName is
            // filled in later.
            Task.Run(async () =>
            {
                var schedule = await scheduleSource.FindByKeyAsync(vm.ScheduleId);
                // The name fetched from the teachers cache is also stored on the schedule object.
                if (schedule.TeacherName.IsDefault())
                {
                    var teacher = await teachersProvider.GetByKeyAsync(schedule.TeacherId);
                    schedule.TeacherName = teacher?.GetFullName();
                }

                vm.TeacherName = schedule.TeacherName;
            });

            return vm;
        }

        private Func<EventGradeItemVm, bool> BuildPredicate(ScheduleFilter filter)
        {
            // A default-valued filter lets every item through.
            if (filter.IsDefaultStruct())
            {
                return item => true;
            }

            return item =>
            {
                // An Undefined type matches every item. Otherwise the flag sets must overlap. For
                // example, a filter type of Lesson|Homework matches an item of type Lesson.
                var typeMatch = filter.Type.ToEventType() == CommonScheduleEventType.Undefined ||
                                (filter.Type.ToEventType() & item.EventType.Convert()) != CommonScheduleEventType.Undefined;
                // A null interval matches every item; otherwise the item's start-to-end span must
                // intersect the filter interval.
                var intervalMatch = true;
                if (filter.Interval != null)
                {
                    intervalMatch = filter.Interval.IsIntersects(new DateTimeInterval(item.StartTime, item.EndTime));
                }

                return typeMatch && intervalMatch;
            };
        }
    }
}
