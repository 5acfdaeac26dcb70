/*
 * Base view model for a scrollable, filterable schedule list whose items come from an interval
 * source. SetSource filters the source's items with a predicate built from Filter, batches changes
 * every 250 ms, groups them by day and binds the groups to Items on the main thread, sorted by
 * date. The past and future load commands ask the schedule service for the next boundary and widen
 * the shared currentInterval, which is then written into the source. A boundary that does not go
 * past the current edge clears the matching CanScrollTo flag instead. Subclasses decide how an
 * item matches subject ids.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.ItemsSources;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.V2.Services.OverlayPresenter;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels
{
	public abstract class ScheduleEventsListVm<TItemVm> : FactoryVm, IScheduleEventsList
		where TItemVm : IScheduleTimeItem
	{
		private readonly IScheduleIntervalSource source;
		private ReadOnlyObservableCollection<DailyItemsGroup<IScheduleTimeItem>> items;
		/// <summary>
		/// Interval grown by paging; a filter without its own interval falls back to this value.
		/// </summary>
		private DateTimeInterval currentInterval = IScheduleIntervalSource.PollingInterval;

		protected ScheduleEventsListVm(
			Func<DateTimeInterval, IScheduleIntervalSource> scheduleSourceFactory,
			IScheduleService scheduleService,
			IOverlayPresenter overlayPresenter,
			Func<ScheduleFilter, ScheduleFilter, ScheduleFilterOverlayVm> filterVmFactory,
			ScheduleFilter defaultFilter)
		{
			this.Filter = this.DefaultFilter = defaultFilter;

			// Created with an empty interval; the filter subscription in SetSource assigns the
			// real one right away.
			this.source = scheduleSourceFactory(DateTimeInterval.Empty)
				.DisposeWith(this.Lifetime);

			this.CanScrollToFuture = true;
			this.CanScrollToPast = true;

			this.RetryCommand = ReactiveCommand.CreateFromTask(() => this.source.Refresh());

			// Shows the overlay and emits its ChangedFilter when the first hiding signal arrives;
			// Switch drops a pending overlay if the command runs again.
			this.ShowFilterCommand = ReactiveCommand.CreateFromObservable(() =>
				Observable.FromAsync(() => overlayPresenter.Show(() => Task.Run(() => filterVmFactory(this.Filter, this.DefaultFilter))))
					.Select(x => x.HidingSignal.Take(1).Select(_ => x.ChangedFilter))
					.Switch());
			// A default-valued result is skipped, so Filter changes only when the overlay returns
			// a real choice.
			this.ShowFilterCommand.Where(x => !x.IsDefaultStruct()).Subscribe(x => this.Filter = x).DisposeWith(this.Lifetime);

			this.LoadPastItemsCommand = ReactiveCommand.CreateFromTask(async () =>
			{
				var newBeginBoundary = await this.RequestAsync(() =>
						scheduleService.GetBoundary(this.source.Interval.BeginTime, Constants.ListScrollPageLimit, false, this.Filter.Type, this.Filter.SubjectIds, this.Filter.TeacherIds))
					.ConfigureAwait(false);

				// If the service's boundary is not earlier than the current begin, there are no
				// older items and past paging stops.
				var currentBeginBoundaryPass = newBeginBoundary >= this.source.Interval.BeginTime;
				this.Logger.Debug("LoadPastItemsCommand received new begin boundary {0}, new boundary is after current begin time - {1}", newBeginBoundary, currentBeginBoundaryPass);

				if (currentBeginBoundaryPass)
				{
					this.CanScrollToPast = false;
				}
				else if (!newBeginBoundary.IsDefaultStruct())
				{
					// Both the field and the source get the widened interval, so later filter
					// fallbacks keep the paged range; WithBeginTime leaves the end time unchanged.
					this.source.Interval = this.currentInterval = this.currentInterval.WithBeginTime(newBeginBoundary);
				}
			});

			this.LoadFutureItemsCommand = ReactiveCommand.CreateFromTask(async () =>
			{
				var newEndBoundary = await this.RequestAsync(() =>
						scheduleService.GetBoundary(this.source.Interval.EndTime, Constants.ListScrollPageLimit, true, this.Filter.Type, this.Filter.SubjectIds, this.Filter.TeacherIds))
					.ConfigureAwait(false);

				// A default boundary means the service returned nothing, so neither the flag nor
				// the interval changes.
				var currentEndBoundaryPass = !newEndBoundary.IsDefaultStruct() && newEndBoundary <= this.source.Interval.EndTime;
				this.Logger.Debug("LoadFutureItemsCommand received new end boundary {0}, new boundary is default or before current end time past - {1}", newEndBoundary, currentEndBoundaryPass);

				if (!newEndBoundary.IsDefaultStruct())
				{
					if (currentEndBoundaryPass)
					{
						this.CanScrollToFuture = false;
					}
					else
					{
						this.source.Interval = this.currentInterval = this.currentInterval.WithEndTime(newEndBoundary);
					}
				}
			});

			this.LoadPastItemsCommand.IsExecuting.ToPropertyEx(this, x => x.IsPastLoading);
			this.LoadFutureItemsCommand.IsExecuting.ToPropertyEx(this, x => x.IsFutureLoading);

			// Must run after both load commands exist, because the empty-result retry in SetSource
			// executes them.
			this.SetSource();

			this.source.ToPropertyEx(this, x => x.Interval);
		}

		protected abstract bool IsSubjectIdEqual(TItemVm item, Guid[] subjectIds);

		[Reactive]
		public bool CanScrollToFuture { get; private set; }

		[Reactive]
		public bool CanScrollToPast { get; private set; }

		[ObservableAsProperty]
		public DateTimeInterval Interval { get; }

		[Reactive]
		protected ScheduleFilter Filter { get; set; }

		protected ScheduleFilter DefaultFilter { get; }

		[Reactive]
		public string Title { get; protected set; }

		[Reactive]
		public LoadingDataState LoadingDataState { get; set; }

		[ObservableAsProperty]
		public bool IsPastLoading { get; }

		[ObservableAsProperty]
		public bool IsFutureLoading { get; }

		public ReactiveCommand<Unit, Unit> RetryCommand { get; }

		public ReadOnlyObservableCollection<DailyItemsGroup<IScheduleTimeItem>> Items => this.items;

		public ReactiveCommand<Unit, ScheduleFilter> ShowFilterCommand { get; }

		public ReactiveCommand<Unit, Unit> LoadPastItemsCommand { get; }

		public ReactiveCommand<Unit, Unit> LoadFutureItemsCommand { get; }

		private void SetSource()
		{
			// Each new filter pushes a fresh predicate here, and the Filter operator re-evaluates
			// every cached item against it.
			var predicate = new Subject<Func<IScheduleTimeItem, bool>>();
			var filters = this.WhenAnyValue(x => x.Filter);

			var dataCache = this.source.Source
				.Connect()
				.SubscribeOn(RxApp.TaskpoolScheduler)
				.Filter(predicate)
				.Batch(TimeSpan.FromMilliseconds(250), RxApp.TaskpoolScheduler)
				.Group(DailyItemsGroup<IScheduleTimeItem>.Grouping)
				.Transform(DailyItemsGroup<IScheduleTimeItem>.Factory)
				.AsObservableCache()
				.DisposeWith(this.Lifetime);

			dataCache.Connect()
				.Sort(SortExpressionComparer<DailyItemsGroup<IScheduleTimeItem>>.Ascending(i => i.Date))
				.ObserveOn(RxApp.MainThreadScheduler)
				.Bind(out this.items, 100)
				.SubscribeWithErrorLogging(this.Logger)
				.DisposeWith(this.Lifetime);

			// DistinctUntilChanged keeps the source from being reset when a filter change leaves
			// the interval the same.
			filters
				.Select(x => x.Interval ?? this.currentInterval)
				.DistinctUntilChanged()
				.Subscribe(x => this.source.Interval = x)
				.DisposeWith(this.Lifetime);

			filters.Select(this.BuildPredicate).Subscribe(predicate).DisposeWith(this.Lifetime);

			// StartWith(true) treats the list as non-empty until the cache reports its first
			// count.
			this.WireUpLoadingState(this.Connection, this.source, dataCache.CountChanged.Select(x => x > 0).StartWith(true)).DisposeWith(this.Lifetime);

			// When a non-default filter without its own interval leaves the list empty, it waits
			// half a second, then loads one page back and one page forward to look for matches.
			this.WhenAnyValue(x => x.LoadingDataState)
				.Where(x => x == LoadingDataState.NoData)
				.Where(_ => !this.Filter.Equals(this.DefaultFilter) && this.Filter.Interval.IsDefault())
				.ToSignal()
				.Throttle(TimeSpan.FromSeconds(0.5))
				.LogDebug(_ => $"source interval before - {this.source.Interval}")
				.SelectMany(_ => this.LoadPastItemsCommand.Execute())
				.SelectMany(_ => this.LoadFutureItemsCommand.Execute())
				.LogDebug(_ => $"source interval after - {this.source.Interval}")
				.Subscribe();
		}

		private Func<IScheduleTimeItem, bool> BuildPredicate(ScheduleFilter filter)
		{
			// The default filter only checks that the item is of the subclass's item type.
			if (filter.IsDefaultStruct())
			{
				return item => item is TItemVm;
			}

			// Each part passes when the filter leaves it open (Undefined flags or an empty id
			// array); otherwise the flags must overlap, e.g. a filter subtype of A|B accepts an
			// item of subtype A, because the bitwise AND is non-zero.
			return vm =>
				(filter.Type.ToSubType() == CommonScheduleSubtype.Undefined || (filter.Type.ToSubType() & vm.Type.Common.ToSubType()) != 0) &&
				(filter.Type.ToEventType() == CommonScheduleEventType.Undefined || (filter.Type.ToEventType() & vm.Type.Common.ToEventType()) != 0) &&
				(filter.SubjectIds.Length == 0 || this.IsSubjectIdEqual((TItemVm)vm, filter.SubjectIds)) &&
				(filter.TeacherIds.Length == 0 || filter.TeacherIds.Contains(vm.TeacherId)) &&
				vm.TimeState.IsScopedIn(filter.State);
		}
	}
}
