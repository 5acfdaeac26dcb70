/*
 * Keeps an in-memory copy of items, loaded from a database cache and refreshed from the server
 * through a subclass's GetItems. The constructor loads the database copy in the background and
 * reports the outcome on ReadyObservable. A lookup that misses starts a synchronization, which
 * retries the fetch until it gets an answer, mirrors that answer into the database, then reloads
 * memory from it. Synchronize and Wipe share a one-slot lock, and Wipe cancels a running
 * synchronization first. After the first value, any false on ReadyObservable empties the memory
 * copy.
 */
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Services.ItemsCache;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

namespace SylaLia.V2.Services.ItemsCache
{
	public abstract class CachedItemsProvider<TKey, TItem> : ReactiveObject, ICachedItemsProvider<TKey, TItem>, ISynchronizable
		where TKey : IEquatable<TKey>
		where TItem : class, IItemModel<TKey>
	{
		protected readonly ILogger Logger;
		/// <summary>
		/// Read without locks by lookups while InitFromCache writes it; an empty dictionary counts
		/// as not initialized.
		/// </summary>
		private readonly IDictionary<TKey, TItem> memoryCache = new ConcurrentDictionary<TKey, TItem>();
		/// <summary>
		/// Replays every past value to late subscribers, so ReadyObservable still reports the
		/// initial load to those who subscribe after it.
		/// </summary>
		private readonly ISubject<bool> initSubject = new ReplaySubject<bool>();
		private readonly IDbCache<TKey, TItem> dbCache;
        private readonly IApiHandlerService apiHandlerService;
        /// <summary>
        /// Held by Synchronize and Wipe, so the two never run at the same time.
        /// </summary>
        private readonly SemaphoreSlim commonLock = new SemaphoreSlim(1, 1);
		/// <summary>
		/// Reset while a synchronization started by SynchronizeOrWait runs and set when it ends;
		/// callers that lose the race block on it.
		/// </summary>
		private readonly ManualResetEventSlim manualResetEventSlim = new ManualResetEventSlim(false);
		private CancellationTokenSource synchronizationCancellation;
		/// <summary>
		/// Start time of the last synchronization begun by SynchronizeOrWait, used to throttle
		/// repeats by Constants.RepeatDelay.
		/// </summary>
		private DateTimeOffset lastExecutionTime;
		/// <summary>
		/// Flags set to 1 through Interlocked.Exchange: isPerforming guards Synchronize itself, and
		/// isSynchronization guards SynchronizeOrWait.
		/// </summary>
		private int isPerforming;
		private int isSynchronization;

		/// <summary>
		/// Must return null when the fetch fails so Synchronize retries; an empty sequence is taken
		/// to mean the server has no items.
		/// </summary>
		protected abstract Task<IEnumerable<TItem>> GetItems();

		protected CachedItemsProvider(IDbCache<TKey, TItem> dbCache, IApiHandlerService apiHandlerService)
		{
			this.dbCache = dbCache;
            this.apiHandlerService = apiHandlerService;

            Logger = LoggerEx.Logger(this);
			// Skip(1) leaves the first value, from the initial load, alone; any later false, from
			// a wipe or an empty load, clears memory.
			initSubject.Skip(1).Where(x => !x).Subscribe(_ => memoryCache.Clear());

            // init cache without blocking
            Observable.FromAsync(() => Task.Run(() => InitFromCache(CancellationToken.None), CancellationToken.None), RxApp.TaskpoolScheduler)
                      .Subscribe(_ => { }, e => Logger.Error(e));
		}

        public IObservable<bool> ReadyObservable => initSubject.AsObservable();

        [Reactive]
        public bool IsBusy { get; set; }

		public TItem GetByKey(TKey key)
		{
			// Throws while memory is empty, which also covers a load that found no items.
			if (memoryCache.IsNullOrEmpty())
				throw new InvalidOperationException("Cache has not been initialized. Use ReadyObservable to await initialization. CacheType: (" + typeof(TItem).Name + ")");

			memoryCache.TryGetValue(key, out TItem item);
			// A miss starts a synchronization without awaiting it, so this caller still gets the
			// missing value.
			if (item.IsDefault())
				SynchronizeOrWait(wait: false);

			return item;
		}

		public async Task<TItem> GetByKeyAsync(TKey key)
		{
            try
            {
                var item = GetByKey(key);
                if (!item.IsDefault()) return item;
                Logger.Debug($"Cache synchronization required");
                // Waits until the running sync, or one started here, has finished before the
                // second lookup.
                await Task.Run(() => SynchronizeOrWait(wait: true));
                // Can still miss when the synchronization was throttled or failed, or when the
                // server has no item with this key.
                return GetByKey(key);
            }
            catch (InvalidOperationException)
            {
                // GetByKey threw because the cache is uninitialized; a background synchronization
                // is started and null is returned at once.
                Logger.Warning("{MethodName} used on non-initialized cache!", nameof(GetByKeyAsync));
                //not awaiting
                Task.Run(() => SynchronizeOrWait(wait: false));
                return default;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return default;
            }
        }

		private async Task SynchronizeOrWait(bool wait = true)
		{
			// Only the caller that flips the flag from 0 runs the synchronization; the others fall
			// through to the wait below.
			if (Interlocked.Exchange(ref isSynchronization, 1) == 0)
			{
                // A synchronization begun less than Constants.RepeatDelay ago is not repeated: the
                // flag is released and the caller returns without waiting, even when wait is set.
                if (DateTimeOffset.UtcNow - lastExecutionTime < Constants.RepeatDelay)
                {
                    Interlocked.Exchange(ref isSynchronization, 0);
                    return;
                }
                manualResetEventSlim.Reset();
                lastExecutionTime = DateTimeOffset.UtcNow;
                try
				{
					// Cuts the run off after 4 seconds, counting both the wait for the lock and
					// the retry loop.
					using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(4));
					await Synchronize(cts.Token).ConfigureAwait(false);
                    return;
				}
				finally
				{
					// Set in finally, so waiters are released even when Synchronize throws.
					manualResetEventSlim.Set();
					Interlocked.Exchange(ref isSynchronization, 0);
				}
			}

            if (wait)
            {
                //no need to wait in case mass-requests of the same item
                manualResetEventSlim.Wait();
            }
        }

		public IEnumerable<TItem> GetAll()
		{
			if (memoryCache.IsNullOrEmpty())
				throw new InvalidOperationException("Cache has not been initialized. Use InitObservable to await initialization");
			return memoryCache.Values.ToArray();
		}

		public async Task<int> Wipe()
		{
			// Cancels a running synchronization so the lock it holds is freed sooner.
			synchronizationCancellation?.Cancel();
			await commonLock.WaitAsync();

			try
			{
				// Clears memory through the constructor's subscription, unless this is the first
				// value the subject receives.
				initSubject.OnNext(false);
                int result = await this.dbCache.RemoveAll().ConfigureAwait(false);
				Logger.Information("Wiped {Count} cached items", result);
                return result;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return 0;
            }
            finally
            {
				commonLock.Release();
			}
		}

		public async Task<bool> Synchronize(CancellationToken ct)
		{
			// Returns false at once if another Synchronize is running, without waiting for it.
			if (Interlocked.Exchange(ref isPerforming, 1) == 1) return false;

			try
			{
                await commonLock.WaitAsync(ct);
            }
            catch (OperationCanceledException)
            {
                Interlocked.Exchange(ref isPerforming, 0);
                Logger.Information("Synchronization cancelled");
                return false;
            }
            
            // Replaced on each run so Wipe can cancel it; it is linked with the caller's token, so
            // either one stops the run.
            synchronizationCancellation = new CancellationTokenSource();
			var ctSource = CancellationTokenSource.CreateLinkedTokenSource(synchronizationCancellation.Token, ct);
			ct = ctSource.Token;

			try
			{
				Logger.Information("{DataType} synchronization started", typeof(TItem).Name);

				TItem[] updatedItems;

				// Retries until the server answers, an empty list included, waiting
				// Constants.SyncRepeatDelay between attempts; only cancellation ends it otherwise.
				while (true)
				{
					ct.ThrowIfCancellationRequested();
					
					updatedItems = await ReceiveUpdates(ct);
					
					if (updatedItems != null) break;
					await Task.Delay(Constants.SyncRepeatDelay, ct);
				}
				
				// Passes the fetched items, so memory is filled from them and not reread from the
				// database; an empty array makes InitFromCache publish false.
				await InitFromCache(ct, updatedItems);
				Logger.Information("{DataType} synchronization finished success", typeof(TItem).Name);
				return true;
			}
			catch (Exception e)
			{
				if (e is OperationCanceledException)
					Logger.Information("{DataType} synchronization cancelled", typeof(TItem).Name);
                else
                {
                    Logger.Information("{DataType} synchronization failed", typeof(TItem).Name);
                    Logger.Error(e);
                }
                return false;
			}
			finally
			{
				commonLock.Release();
				Interlocked.Exchange(ref isPerforming, 0);
			}
		}

		protected async Task<T> RequestAsync<T>(Func<Task<DefaultResponse<T>>> request)
		{
            var info = await apiHandlerService.TryRequestAsync<T>((ct) => request(), true, 10, true, default).ConfigureAwait(false);
            // Returns info.Result even when the request failed, after logging its errors.
            if(!info.IsSuccessful) info.LogErrors();
            return info.Result;
        }

		private async Task<TItem[]> ReceiveUpdates(CancellationToken ct)
        {
            try
            {
                IsBusy = true;
                ct.ThrowIfCancellationRequested();

                var updatedItems = await GetItems();

                // A null here, or any exception below, makes Synchronize retry; a cancellation
                // caught here still ends its loop at the next token check or delay.
                if (updatedItems == null) return null;
                var verifiedItems = updatedItems.VerifyAndCollectToCollection();
                
                ct.ThrowIfCancellationRequested();
                var cachedItems = (await dbCache.GetAllAsync())?.ToArray();
                ct.ThrowIfCancellationRequested();

                if (verifiedItems.NotNullAndAny())
                {
                    // Example: the database holds keys 1, 2 and 3 and the server sends 2, 3 and 4;
                    // key 1 is removed, then 2, 3 and 4 are added or updated.
                    var itemsToRemove = cachedItems?.Select(i => i.Key).Except(verifiedItems.Select(i => i.Key));
                    if (itemsToRemove.NotNullAndAny())
                        await Task.Run(async () => await dbCache.Remove(itemsToRemove), ct);
                    await dbCache.AddOrUpdate(verifiedItems);
                    return verifiedItems.VerifyAndCollectToArray();
                }

                // An empty but successful response empties the database and returns an empty
                // array, so Synchronize ends its retries.
                await Task.Run(async () => await dbCache.RemoveAll(), ct);
                return Array.Empty<TItem>();
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
            finally
            {
                IsBusy = false;
            }
        }

		private async Task InitFromCache(CancellationToken ct, TItem[] cached = null)
		{
			Logger.Information("{DataType} initialization started", typeof(TItem).Name);

			if (cached == null)
			{
                cached = (await dbCache.GetAllAsync())?.ToArray();
            }
			ct.ThrowIfCancellationRequested();

			// If memory was empty beforehand, a cancelled load clears it again, so a partial set
			// never passes the initialized check.
			bool clearCacheOnCancel = memoryCache.Count == 0;

			if (cached?.Any() == true)
			{
                try
                {
                    foreach (var item in cached)
                    {
                        ct.ThrowIfCancellationRequested();
                        // Items are written over by key; keys missing from the loaded set are
                        // removed below.
                        memoryCache[item.Key] = item;
                    }
                    // Example: memory has 1, 2 and 3 and the load has 2, 3 and 4; after the loop
                    // memory holds 1 to 4, and key 1 is removed here. ToArray copies the keys
                    // before any removal.
                    foreach (var key in memoryCache.Keys.Except(cached.Select(i => i.Key)).ToArray())
                        memoryCache.Remove(key);
                }
                catch (OperationCanceledException)
                {
                    if (clearCacheOnCancel)
                        memoryCache.Clear();
                    throw;
                }
                
				Logger.Debug("loaded {DataType}, cache count: {CacheCount}", typeof(TItem).Name, cached.Length);
				Logger.Information("{DataType} initialization finished", typeof(TItem).Name);

				initSubject.OnNext(true);
			}
			else
			{
				Logger.Information("{DataType} initialization failed", typeof(TItem).Name);
				// Also reached with an empty array from a synchronization; after the first value,
				// this false empties memory.
				initSubject.OnNext(false);
			}
		}
	}
}
