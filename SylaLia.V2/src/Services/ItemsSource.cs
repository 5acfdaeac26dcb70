/*
 * Turns repository items into view models held in one shared cache and lets interval sources fork
 * filtered views of that cache. The constructor subscribes to repository loading-state events and
 * builds Source, where new items are transformed and existing view models are updated in place.
 * Fork registers an interval source with the repository, records every interval it emits, and
 * returns a cache filtered by IsItemInInterval. Disposing a fork asks the repository to free
 * memory for that fork's intervals, leaving out the current intervals of the other forks.
 * Subclasses can enrich view models through Supplement.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;
using SylaLia.V2.ViewModels;
using DynamicData;
using DynamicData.Kernel;
using ReactiveUI;
using Serilog;

namespace SylaLia.V2.Services
{
    public abstract class ItemsSource<TKey, TItem, TItemVm> : ReactiveObject, IItemsSource<TKey,TItem,TItemVm>, IRepositoryState
        where TKey : IEquatable<TKey>
        where TItem : IItemModel<TKey>
        where TItemVm : IVmFor<TItem> {
        private readonly IItemsRepository<TKey, TItem> repository;
        private readonly Func<TItem, TItemVm> transformFunc;
        /// <summary>
        /// For each fork, every interval it has emitted, in order; the last entry is its current
        /// interval.
        /// </summary>
        private ConcurrentDictionary<IIntervalSource<TKey, TItem, TItemVm>, IList<DateTimeInterval>> intervalHistory;
        protected abstract bool IsItemInInterval(TItemVm item, DateTimeInterval interval);
        protected ILogger Logger { get; }

        protected ItemsSource(IItemsRepository<TKey, TItem> repository, Func<TItem, TItemVm> transformFunc) {
            // The log tag uses the base type's last generic argument, the TItemVm name, because
            // the concrete type is a subclass.
            var genericType = GetType().GetTypeInfo().BaseType?.GetGenericArguments().LastOrDefault()?.Name;
            Logger = Log.Logger.WithTag($"{GetType().Name}<{genericType}>:");
            this.repository = repository;
            this.transformFunc = transformFunc;
            intervalHistory = new ConcurrentDictionary<IIntervalSource<TKey, TItem, TItemVm>, IList<DateTimeInterval>>();
            repository.IntervalLoadingStateChanged.Subscribe(OnIntervalLoadingStateChanged);
            var repositoryCnx = repository.Connect();
            Source = repositoryCnx
                .Connect()
                .SubscribeOn(RxApp.TaskpoolScheduler)
                .TransformWithInlineUpdate(x => Supplement(transformFunc(x)), (vm, t) => {
                    vm.ValidateWith(t);
                    Supplement(vm);
                }).DisposeMany()
                .AsObservableCache();
            repositoryCnx.Connect();
        }

        private void OnIntervalLoadingStateChanged([NotNull]IntervalLoadingStateChangedArgs args) {
            // Every fork whose current Interval equals the reported one receives the new state;
            // the inequality check avoids raising a change for an unchanged value.
            foreach (var src in intervalHistory.Keys.Where(x=>x.Interval.Equals(args.Interval))) {
                if (src.State != args.State) {
                    src.State = args.State;
                }
            }
        }

        private IObservableCache<TItemVm, TKey> Source { get; }

        public IObservable<ItemsCache.RepositoryState> StateCnx => (repository as IRepositoryState)?.StateCnx?.AsObservable()
                                                                   ?? Observable.Return(ItemsCache.RepositoryState.Intact);
        public ItemsCache.RepositoryState State => (repository as IRepositoryState)?.State ?? ItemsCache.RepositoryState.Intact;
        /// <summary>
        /// The shared cache is checked first; on a miss the item comes from the repository and is
        /// transformed and supplemented without being added to Source, and default is returned when
        /// the repository has nothing.
        /// </summary>
        public async Task<TItemVm> FindByKeyAsync(TKey id) {
            var itemVm = Source.Lookup(id);
            if (itemVm.HasValue) return itemVm.Value;
            var item = await repository.GetByKeyAsync(id);
            if (item is null) return default;
            var vm = transformFunc(item);
            return Supplement(vm);
        }

        public Task Refresh() {
            return repository.Refresh();
        }

        protected virtual TItemVm Supplement(TItemVm item) => item;

        public IDisposable Fork(IIntervalSource<TKey, TItem, TItemVm> intervalSource, out IObservableCache<TItemVm, TKey> source) {
            // CompositeDisposable disposes in the order items were added, so ClearNonIntersected
            // still finds this fork's history entry before TryRemove deletes it.
            var disposable = new CompositeDisposable{Disposable.Create(() => {
                ClearNonIntersected(intervalSource);
                intervalHistory.TryRemove(intervalSource, out _);
            })};
            intervalHistory.TryAdd(intervalSource, new List<DateTimeInterval>());
            repository.AddInterval(intervalSource).DisposeWith(disposable);
            // Because the interval source replays its current Interval on subscription, the
            // initial interval is recorded straight away.
            intervalSource.Subscribe(x => intervalHistory[intervalSource].Add(x)).DisposeWith(disposable);
            source = ForkSourceFactory(intervalSource).DisposeWith(disposable);
            return disposable;
        }

        /// <summary>
        /// Each new interval produces a new predicate, and Filter then re-evaluates every item
        /// against it.
        /// </summary>
        private IObservable<Func<TItemVm, bool>> CreatePredicate(IObservable<DateTimeInterval> interval) =>
            interval.Select(x => new Func<TItemVm, bool>(data => IsItemInInterval(data, x)));

        private IObservableCache<TItemVm, TKey> ForkSourceFactory(IObservable<DateTimeInterval> interval) =>
            Source.Connect()
                .Filter(CreatePredicate(interval))
                .AsObservableCache();

        /// <summary>
        /// Only the last interval of each other fork is taken into account, so intervals those
        /// forks visited earlier can still be cleared.
        /// </summary>
        private void ClearNonIntersected(IIntervalSource<TKey, TItem, TItemVm> intervalSource) {
            var allIntervals = intervalHistory[intervalSource];
            var allOtherIntervals = intervalHistory
                .Where(x => x.Key != intervalSource)
                .Select(x => x.Value.LastOrDefault())
                .VerifyAndCollectToCollection()
                .AsList();
            var result = allIntervals.FullJoin().Exclude(allOtherIntervals);
            repository.ClearMemoryFor(result);
        }
    }
}
