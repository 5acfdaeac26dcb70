/*
 * Shows every course average over all time, filtered by one of four selectable semesters. A
 * semester tap flows through RequestSelectionCommand into the selection logic, which sets
 * SelectedSemester. That value is throttled and becomes a filter predicate on the course change
 * set bound to Courses. Semester 0 means no filter and is the starting value, so all courses show
 * at first.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.ItemsSources;
using SylaLia.V2.Models;
using SylaLia.V2.Services.ItemsCache;

using DynamicData;
using DynamicData.Binding;

using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using Xamarin.Forms.Internals;

namespace SylaLia.V2.ViewModels
{
    public class AverageGradesListVm : FactoryVm, ILoadingVm, IUniqueInStack
    {
        private readonly ObservableCollectionExtended<SelectableSemesterItem> semestersSource;
        private readonly ReadOnlyObservableCollection<SelectableSemesterItem> semesters;
        private readonly ReadOnlyObservableCollection<AverageCourseGradesItemVm> courses;

        public AverageGradesListVm(Func<DateTimeInterval, IAverageGradesIntervalSource> sourceFactory, IProfileVm profile)
        {
            Profile = profile;

            // Throttle emits only after 250 ms without a change, so rapid taps rebuild the filter
            // once. WhenAnyValue also emits the initial 0.
            var filterChange = this.WhenAnyValue(p => p.SelectedSemester)
                                   .Throttle(250.ms(), RxApp.TaskpoolScheduler)
                                   .Select(CreatePredicate);

            var source = sourceFactory(DateTimeInterval.AllTime).DisposeWith(Lifetime);

            this.WireUpLoadingState(Connection, source, source.HasItems).DisposeWith(Lifetime);

            // Courses are filtered off the UI thread and bound on the main thread. With a reset
            // threshold of 25, a batch of more than 25 changes replaces the collection at once
            // instead of item by item.
            source.Source
                  .Connect()
                  .Filter(filterChange)
                  .ObserveOn(RxApp.MainThreadScheduler)
                  .Bind(out courses,
                        25)
                  .SubscribeWithErrorLogging()
                  .DisposeWith(Lifetime);

            RetryCommand = ReactiveCommand.CreateFromTask(() => source.Refresh());

            semestersSource = new ObservableCollectionExtended<SelectableSemesterItem>();

            // Publish lets the selection handler and the binding share one subscription to the
            // semester list; nothing flows until Connect below.
            var semestersCache = semestersSource
                .ToObservableChangeSet()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out semesters, 25)
                .Publish();

            semestersCache
                .MergeMany(i => i.RequestSelectionCommand)
                .Select(i =>
                {
                // unselect all rest and select from anyone
                if (i.Selected)
                    {
                        // Tapping the selected semester unselects it and marks the first semester
                        // selected, so tapping semester 1 itself leaves it selected.
                        i.Selected = false;

                        var last = semestersSource.FirstOrDefault();

                        if (!last.IsDefault())
                           last.Selected = true;
                    }
                    else
                    {
                        // Clears every other item first, so at most one semester stays selected.
                        UnselectRemain(i);
                        i.Selected = true;
                    }

                    return i;
                })
                .Subscribe(i =>
                {
                    // Follows the tapped item only: its number if it ended selected, otherwise 0,
                    // which lifts the filter. For example, tapping an already selected semester 3
                    // gives 0.
                    SelectedSemester = i.Selected ? i.Item : 0;
                })
                .DisposeWith(Lifetime);

            semestersCache.Connect()
                          .DisposeWith(Lifetime);

            // Semesters 1 to 4 are added after Connect, so their changes reach both the binding
            // and the selection handler.
            var semestersDc = Enumerable.Range(1, 4)
                .Select(s => new SelectableSemesterItem(s));

            semestersSource.AddRange(semestersDc);

            Func<AverageCourseGradesItemVm, bool> CreatePredicate(Int32 filterValue)
            {
                // A filter value of 0 passes every course; any other value keeps only the courses
                // of that semester.
                return item => filterValue == 0 || item.Semester == filterValue;
            }
        }

        public IProfileVm Profile { get; }

        [Reactive]
        public LoadingDataState LoadingDataState { get; set; }

        public ReactiveCommand<Unit, Unit> RetryCommand { get; }

        public ReadOnlyObservableCollection<SelectableSemesterItem> Semesters => semesters;

        public ReadOnlyObservableCollection<AverageCourseGradesItemVm> Courses => courses;

        [Reactive]
        public Int32 SelectedSemester { get; private set; }

        private void UnselectRemain(SelectableItem<Int32> s)
        {
            lock (((ICollection)semestersSource).SyncRoot)
            {
                semestersSource.Where(i => !Equals(i, s))
                               .ForEach(i => i.Selected = false);
            }
        }
    }
}
