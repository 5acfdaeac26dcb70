/*
 * Keeps an in-memory keyed cache of items, filled from a temporal database cache and from a remote
 * source, and reports loading progress for each time interval the callers register. Each
 * registered interval stream is compared with the other registered intervals; only its new parts
 * are loaded, first from the database cache and then from the remote source, and each step is
 * published through IntervalLoadingStateChanged. A periodic action, present only when a positive
 * period is given, calls LoadPeriodical to reload all joined intervals. Suspend, Resume and
 * Refresh control that polling, and every remote load runs through ReceiveUpdates one at a time.
 * Public writes update memory at once and mirror to the database cache unless distinct cache
 * updates are enabled.
 */
using Campus.Common.SharedHelpers.Helpers.PeriodicContainer;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Extensions;
using DynamicData;
using DynamicData.Kernel;
using ReactiveUI.Fody.Helpers;
using Serilog;
using SylaLia.V2.Models;
using Campus.Common.SharedHelpers.Models;

namespace SylaLia.V2.Services.ItemsCache
{
    /// <summary>
    /// Derived classes supply the remote queries and the rule for which items belong to an
    /// interval; the base class handles caching, state and scheduling.
    /// </summary>
    public abstract class ItemsCachedRepository<TKey, TItem>
        : IItemsRepository<TKey, TItem>, IRepositoryState, ISuspendable, IClearableResource
        where TKey : IEquatable<TKey>
        where TItem : class, IItemModel<TKey>
    {
        /// <summary>
        /// Besides feeding IntervalLoadingStateChanged, the constructor's subscription copies Error
        /// and Intact emissions into NonActualIntervals.
        /// </summary>
        private readonly ISubject<IntervalLoadingStateChangedArgs> intervalLoadingStateChangedSubject = new Subject<IntervalLoadingStateChangedArgs>();
        /// <summary>
        /// A BehaviorSubject, so State can always read the latest value; it starts as Intact and
        /// the constructor moves it to Initialized.
        /// </summary>
        private readonly BehaviorSubject<RepositoryState> stateSubject;

        /// <summary>
        /// Lets only one ReceiveUpdates run at a time, so periodic reloads and interval-driven
        /// loads never write memory and the database cache at the same time.
        /// </summary>
        private readonly SemaphoreSlim receiveLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Null when ReceiveUpdatesPeriod is zero, which is why every use is null-conditional.
        /// </summary>
        private readonly Campus.Common.SharedHelpers.Helpers.PeriodicContainer.IPeriodicAction periodic;

        /// <summary>
        /// Intervals whose last reported state was Error or Intact; the next LoadPeriodical
        /// announces Loading for them and removes them.
        /// </summary>
        private readonly ConcurrentDictionary<DateTimeInterval, IntervalLoadingState> NonActualIntervals =
            new ConcurrentDictionary<DateTimeInterval, IntervalLoadingState>();

        private readonly ITemporalDbCache<TKey, TItem> dbCache;

        protected readonly Serilog.ILogger Logger;

        protected readonly SourceCache<TItem, TKey> ItemsSource;

        /// <summary>
        /// Changed only by Suspend and Resume; while false, Refresh does nothing.
        /// </summary>
        private bool isResumed;

        /// <summary>
        /// Used by ClearMemoryFor to pick the items to drop from memory.
        /// </summary>
        protected abstract bool IsItemBoundedByInterval(
            TItem item,
            DateTimeInterval interval);

        /// <summary>
        /// The results carry per-interval faulted flags, DeletedIds and AllItems, all read by
        /// ReceiveUpdates and LoadPeriodical.
        /// </summary>
        protected abstract Task<IntervalItemsResults<TKey, TItem>> GetRemoteItems(
            IList<DateTimeInterval> intervals);

        protected abstract Task<TItem> GetRemoteItemByKey(
            TKey key);

        private IntervalCollection Intervals { get; }

        private TimeSpan ReceiveUpdatesPeriod { get; }

        private bool UseDistinctCacheUpdates { get; }

        /// <summary>
        /// The default period of zero registers no periodic action, so loads then happen only when
        /// intervals emit; a negative period throws.
        /// </summary>
        protected ItemsCachedRepository(
            ITemporalDbCache<TKey, TItem> dbCache,
            IPeriodicContainer periodicContainer,
            bool useDistinctCacheUpdates = false,
            TimeSpan receiveUpdatesPeriod = default)
        {
            Logger = LoggerEx.Logger<ItemsCachedRepository<TKey, TItem>>(this);
            UseDistinctCacheUpdates = useDistinctCacheUpdates;
            ReceiveUpdatesPeriod = receiveUpdatesPeriod;

            if (ReceiveUpdatesPeriod < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(receiveUpdatesPeriod), $"{nameof(ReceiveUpdatesPeriod)} must be equals or greater then zero");
            }

            Intervals = new IntervalCollection();

            stateSubject = new BehaviorSubject<RepositoryState>(RepositoryState.Intact);
            // Because a BehaviorSubject replays its value, this log line also fires at once for
            // the initial Intact state.
            stateSubject.Subscribe(s =>
            {
                Logger.Information("RepositoryState - {S}", s);
            });

            this.dbCache = dbCache;
            // Items are keyed by their own Key, so AddOrUpdate with an existing key replaces the
            // stored item.
            this.ItemsSource = new SourceCache<TItem, TKey>(i => i.Key);

            if (ReceiveUpdatesPeriod > TimeSpan.Zero)
            {
                // LoadPeriodical becomes the periodic callback; later calls to Reset pass
                // isResumed to it.
                periodic = periodicContainer.Register(ReceiveUpdatesPeriod, LoadPeriodical, autorun: false);
            }

            // Remembering Error and Intact intervals here lets the next LoadPeriodical retry them
            // and report Loading for them; Wipe relies on this by emitting Intact for every
            // current interval.
            IntervalLoadingStateChanged
                .Where(x => x.State == IntervalLoadingState.Error || x.State == IntervalLoadingState.Intact)
                .Subscribe(x => NonActualIntervals.AddOrUpdate(x.Interval, x.State, (key, old) => x.State));

            NotifyState(RepositoryState.Initialized);
        }

        public IReadOnlyCollection<TItem> Items =>
            ItemsSource.Items.VerifyAndCollectToCollection();

        public int Count => ItemsSource.Count;

        /// <summary>
        /// StartWith gives each new subscriber the current count before any change notification
        /// arrives.
        /// </summary>
        public IObservable<int> CountChanged => ItemsSource
            .CountChanged
            .StartWith(ItemsSource.Count);

        public IObservable<RepositoryState> StateCnx => stateSubject.AsObservable();

        public RepositoryState State => stateSubject.Value;

        [Reactive] public bool IsRefreshing { get; set; }

        public IObservable<IntervalLoadingStateChangedArgs> IntervalLoadingStateChanged =>
            intervalLoadingStateChangedSubject.AsObservable();

        public IObservableCache<TItem, TKey> Connect() =>
            ItemsSource
                .Connect()
                .AsObservableCache();

        /// <summary>
        /// The interval is added to Intervals before its own subscription is made, and disposal
        /// reverses this: it unsubscribes first and then removes the interval.
        /// </summary>
        public IDisposable AddInterval(
            IObservable<DateTimeInterval> interval)
        {
            periodic?.Reset(isResumed);
            Intervals.Add(interval);

            var intervalSubscription = SubscribeInterval(interval);

            return Disposable.Create(() =>
            {
                Logger.Information("Repository interval disposing");

                intervalSubscription.Dispose();
                Intervals.Remove(interval);
            });
        }

        /// <summary>
        /// Affects memory only; the database cache keeps these items. An item is removed if it is
        /// bounded by any of the given intervals, and an empty sequence removes nothing.
        /// </summary>
        public void ClearMemoryFor(IEnumerable<DateTimeInterval> intervals)
        {
            var forDelete = ItemsSource.Items.Where(x => intervals.Any(interval => IsItemBoundedByInterval(x, interval)));
            ItemsSource.Remove(forDelete);
        }

        /// <summary>
        /// For each emitted interval, Scan pairs the previous and current snapshot of the Intervals
        /// list. The previous snapshot, or the current one on the first emission, minus the
        /// interval itself, is joined with FullJoin, and Exclude gives the protruding parts. A
        /// zero-length interval gets null parts. Protruding parts are loaded from the database
        /// cache in parallel, CombineLatest waits for all of them, and then ReceiveUpdates fetches
        /// the same parts remotely. Errors end the subscription and are only logged.
        /// </summary>
        private IDisposable SubscribeInterval(
            IObservable<DateTimeInterval> interval) =>
            interval
                .WithLatestFrom(
                    Intervals.Scan(
                        new
                        {
                            Previous = (IList<DateTimeInterval>) null,
                            Current = (IList<DateTimeInterval>) null
                        },
                        (acc, current) => new
                        {
                            Previous = acc.Current,
                            Current = current
                        }),
                    (i, intervalCollection) => new
                    {
                        Interval = i,
                        ProtrudingParts = i.IsZeroLength
                                              ? null
                                              : new[] {i}
                                                    .Exclude((intervalCollection.Previous ?? intervalCollection.Current).Where(x => x != i)
                                                                                                                        .FullJoin())
                    })
                .Do(x =>
                {
                    // Null or empty protruding parts mean nothing new has to be fetched, so the
                    // interval is reported Actual at once and is filtered out of the loading
                    // stages below.
                    Logger.Debug("ProtrudingParts: {Parts}", x.ProtrudingParts);
                    if (x.ProtrudingParts.IsNullOrEmpty())
                    {
                        intervalLoadingStateChangedSubject.OnNext(
                            new IntervalLoadingStateChangedArgs(
                                x.Interval,
                                IntervalLoadingState.Actual));
                    }
                    else
                    {
                        // Before reporting Loading, this calls Reset on the periodic action with
                        // the resumed flag.
                        periodic?.Reset(isResumed);
                        intervalLoadingStateChangedSubject.OnNext(
                            new IntervalLoadingStateChangedArgs(
                                x.Interval,
                                IntervalLoadingState.Loading));
                    }
                })
                .Where(x => !x.ProtrudingParts.IsNullOrEmpty())
                .SelectMany(x => x.ProtrudingParts
                                  .Select(i => LoadIntervalFromCache(i).ToObservable())
                                  .CombineLatest(res => new
                                  {
                                      x.Interval,
                                      x.ProtrudingParts,
                                      HasCache = res.Any(hasCache => hasCache)
                                  }))
                .Do(x =>
                {
                    // HasCache is true when at least one protruding part returned a database item.
                    if (x.HasCache)
                    {
                        // After this, the remote result decides the final state: a fault gives
                        // CachedOnly when HasCache and Error otherwise, and success gives Actual.
                        intervalLoadingStateChangedSubject.OnNext(
                            new IntervalLoadingStateChangedArgs(
                                x.Interval,
                                IntervalLoadingState.CachedOnly));
                    }
                })
                .SelectMany(x => ReceiveUpdates(x.ProtrudingParts.AsList())
                    .ToObservable()
                    .Select(r => new
                    {
                        x.Interval,
                        Result = r,
                        x.HasCache
                    }))
                .Select(x =>
                        new IntervalLoadingStateChangedArgs(
                            x.Interval,
                            x.Result.HasFaulted
                                ? x.HasCache
                                      ? IntervalLoadingState.CachedOnly
                                      : IntervalLoadingState.Error
                                : IntervalLoadingState.Actual))
                .Subscribe(
                    intervalLoadingStateChangedSubject.OnNext,
                    e => LoggerEx.Error(Logger, e, nameof(SubscribeInterval)));

        /// <summary>
        /// Copies the database items for the interval into memory and returns whether any were
        /// found; an empty result adds nothing and returns false.
        /// </summary>
        private async Task<bool> LoadIntervalFromCache(DateTimeInterval interval)
        {
            var loaded = await dbCache.GetByIntervalAsync(interval);
            ItemsSource.AddOrUpdate(loaded);
            return loaded.Any();
        }

        /// <summary>
        /// Memory is updated synchronously, while the database write runs through Task.Run without
        /// being awaited, so the method returns before that write ends and its outcome is not
        /// reported to the caller.
        /// </summary>
        public void AddOrUpdate(TItem item)
        {
            ItemsSource.AddOrUpdate(item);
            // With UseDistinctCacheUpdates set, these writes stay in memory; ReceiveUpdates and
            // Wipe also skip the database in that mode.
            if (!UseDistinctCacheUpdates)
            {
                Task.Run(
                    async () => await dbCache.AddOrUpdate(item));
            }
        }

        public void AddOrUpdate(IEnumerable<TItem> items)
        {
            ItemsSource.AddOrUpdate(items);
            if (!UseDistinctCacheUpdates)
            {
                Task.Run(
                    async () => await dbCache.AddOrUpdate(items));
            }
        }

        /// <summary>
        /// Remove overloads take items or keys, singly or as sequences, and each mirrors the
        /// removal to the database cache the same way as AddOrUpdate.
        /// </summary>
        public void Remove(TItem item)
        {
            ItemsSource.Remove(item);
            if (!UseDistinctCacheUpdates)
            {
                Task.Run(
                    async () => await dbCache.Remove(item));
            }
        }

        public void Remove(IEnumerable<TItem> items)
        {
            ItemsSource.Remove(items);
            if (!UseDistinctCacheUpdates)
            {
                Task.Run(
                    async () => await dbCache.Remove(items));
            }
        }

        public void Remove(TKey item)
        {
            ItemsSource.Remove(item);
            if (!UseDistinctCacheUpdates)
            {
                Task.Run(
                    async () => await dbCache.Remove(item));
            }
        }

        public void Remove(IEnumerable<TKey> items)
        {
            ItemsSource.Remove(items);
            if (!UseDistinctCacheUpdates)
            {
                Task.Run(
                    async () => await dbCache.Remove(items));
            }
        }

        /// <summary>
        /// Looks in memory, then the database cache, then the remote source. A database hit is
        /// returned without being added to memory. A remote hit is saved to the database, awaited,
        /// and then to memory, while a default remote result returns default and stores nothing.
        /// </summary>
        public async Task<TItem> GetByKeyAsync(TKey id)
        {
            var item = ItemsSource.Lookup(id);
            if (item.HasValue)
            {
                return item.Value;
            }

            var cached = await dbCache.GetByKeyAsync(id);
            if (!cached.IsDefault())
            {
                return cached;
            }

            var result = await GetRemoteItemByKey(id);
            if (result.IsDefault())
            {
                return default;
            }

            await dbCache.AddOrUpdate(result);
            ItemsSource.AddOrUpdate(result);
            return result;
        }

        /// <summary>
        /// Returns the database removal count when the database is written, otherwise the number of
        /// items that were in memory; for example, with 5 items in memory and 8 rows removed from
        /// the database, it returns 8.
        /// </summary>
        public async Task<int> Wipe()
        {
            var itemsCount = ItemsSource.Count;
            ItemsSource.Clear();
            if (!UseDistinctCacheUpdates)
            {
                itemsCount = await dbCache.RemoveAll();
            }

            NotifyState(RepositoryState.Intact);
            // Each Intact emission is stored in NonActualIntervals by the constructor's
            // subscription, so the next periodic load reports these intervals as Loading again.
            foreach (var interval in Intervals.Current)
            {
                intervalLoadingStateChangedSubject.OnNext(new IntervalLoadingStateChangedArgs(interval, IntervalLoadingState.Intact));
            }

            Logger.Information("Wiped {Count} cached items", itemsCount);

            return itemsCount;
        }

        /// <summary>
        /// While suspended this returns a completed task, and no remote load is made.
        /// </summary>
        public Task Refresh()
        {
            if (!isResumed)
            {
                return Task.CompletedTask;
            }

            periodic?.Reset(isResumed);
            return LoadPeriodical();
        }

        /// <summary>
        /// The state is published before isResumed is cleared and the periodic action is reset.
        /// </summary>
        public void Suspend()
        {
            NotifyState(RepositoryState.Suspended);
            isResumed = false;
            periodic?.Reset(isResumed);
        }

        public void Resume()
        {
            // NotifyState emits StartPolling only if the current state is ordered before it, so
            // Resume does not change a state that is already at or past StartPolling.
            NotifyState(RepositoryState.StartPolling);
            isResumed = true;
            periodic?.Reset(isResumed);
        }

        private Task<bool> HasCached => dbCache.HasCachedItemsAsync();

        private Task<IEnumerable<TItem>> GetCachedAsync()
            => dbCache.GetAllAsync();

        /// <summary>
        /// Skips redundant changes: StartPolling is sent only when the current state is ordered
        /// below it, and Polling only when the state is not already Polling. Intact, Initialized,
        /// Suspended and PollingError are always sent, and any other value is ignored.
        /// </summary>
        private void NotifyState(RepositoryState state)
        {
            switch (state)
            {
                default:
                    return;

                case RepositoryState.Intact:
                    stateSubject.OnNext(RepositoryState.Intact);
                    break;

                case RepositoryState.Initialized:
                    stateSubject.OnNext(RepositoryState.Initialized);
                    break;

                case RepositoryState.Suspended:
                    stateSubject.OnNext(RepositoryState.Suspended);
                    break;

                case RepositoryState.StartPolling:
                    if (State < RepositoryState.StartPolling)
                    {
                        stateSubject.OnNext(RepositoryState.StartPolling);
                    }
                    break;

                case RepositoryState.Polling:
                    if (State != RepositoryState.Polling)
                    {
                        stateSubject.OnNext(RepositoryState.Polling);
                    }
                    break;

                case RepositoryState.PollingError:
                    stateSubject.OnNext(RepositoryState.PollingError);
                    break;
            }
        }

        /// <summary>
        /// Takes a snapshot of the current intervals, reports Loading for those marked non-actual,
        /// and reloads the joined intervals. If all results faulted, it returns without further
        /// states. Otherwise each snapshot interval that is included in a non-faulted result
        /// interval is reported Actual.
        /// </summary>
        private async Task<IntervalItemsResults<TKey, TItem>> LoadPeriodical()
        {
            var processingIntervalCollection = Intervals.Current.AsList();

            foreach (var processingInterval in processingIntervalCollection.Where(
                processingInterval => NonActualIntervals.TryGetValue(processingInterval, out var _)))
            {
                intervalLoadingStateChangedSubject.OnNext(
                    new IntervalLoadingStateChangedArgs(processingInterval, IntervalLoadingState.Loading));
                NonActualIntervals.TryRemove(processingInterval, out var _);
            }

            var results = await ReceiveUpdates(Intervals.Joined);

            if (results.IsAllFaulted)
            {
                return results;
            }

            foreach (var processedInterval in processingIntervalCollection)
            {
                // The null-conditional chain yields null both when Results is null and when no
                // result matches, and IsDefault treats that as no match.
                if (!(results.Results?.FirstOrDefault(x => !x.IsFaulted && x.Interval.Includes(processedInterval))).IsDefault())
                {
                    intervalLoadingStateChangedSubject.OnNext(
                        new IntervalLoadingStateChangedArgs(
                            processedInterval,
                            IntervalLoadingState.Actual));
                }
            }

            return results;
        }

        /// <summary>
        /// An empty or null list returns an empty result without taking the lock or changing state.
        /// Otherwise this is the only place remote items enter memory.
        /// </summary>
        private async Task<IntervalItemsResults<TKey, TItem>> ReceiveUpdates(
            IList<DateTimeInterval> intervals)
        {
            if (intervals.IsNullOrEmpty())
            {
                return IntervalItemsResults<TKey, TItem>.FromEmpty();
            }
            // The lock is taken outside the try, so the finally block releases it only after it
            // has really been acquired.
            await receiveLock.WaitAsync();

            try
            {
                IsRefreshing = true;
                NotifyState(RepositoryState.StartPolling);
                var remoteResult = await GetRemoteItems(intervals);
                // A fully faulted result leaves memory and the database cache untouched, while a
                // partly faulted one still applies its deletions and items.
                if (remoteResult.IsAllFaulted)
                {
                    NotifyState(RepositoryState.PollingError);
                    return remoteResult;
                }

                NotifyState(RepositoryState.Polling);
                // Deleted keys are removed from memory and the database before the received items
                // are added.
                if (!remoteResult.DeletedIds.IsNullOrEmpty())
                {
                    ItemsSource.RemoveKeys(remoteResult.DeletedIds);
                    await dbCache.Remove(remoteResult.DeletedIds);
                }

                var forReceive = remoteResult.AllItems.VerifyAndCollectToCollection();

                if (forReceive.NotNullAndAny())
                {
                    if (!UseDistinctCacheUpdates)
                    {
                        // The database cache is written and awaited before memory, so subscribers
                        // to ItemsSource see items only after they are saved there.
                        await dbCache.AddOrUpdate(forReceive);
                    }

                    ItemsSource.AddOrUpdate(forReceive);
                }

                return remoteResult;
            }
            catch (Exception e)
            {
                // Any exception becomes a Faulted result with PollingError, so callers of this
                // method never see the exception itself.
                LoggerEx.Error(Logger, e, nameof(ReceiveUpdates));
                NotifyState(RepositoryState.PollingError);
                return IntervalItemsResults<TKey, TItem>.Faulted;
            }
            finally
            {
                receiveLock.Release();
                // IsRefreshing is cleared only after the lock is released.
                IsRefreshing = false;
            }
        }
    }
}
