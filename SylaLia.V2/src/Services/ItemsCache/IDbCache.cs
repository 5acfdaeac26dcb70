using System;
using System.Collections.Generic;
using System.Reactive;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using SylaLia.V2.Models;

namespace SylaLia.V2.Services.ItemsCache
{
    /// <summary>
    /// Exposes the loading state both as a stream and as a settable current value.
    /// </summary>
    public interface IIntervalLoadingState
    {
        IObservable<IntervalLoadingState> StateCnx { get; }
        IntervalLoadingState State { get; set; }
    }

    /// <summary>
    /// Local cache of items keyed by TKey; every operation is asynchronous over the database.
    /// </summary>
    public interface IDbCache<in TKey, TItem> where TKey : IEquatable<TKey> where TItem : IItemModel<TKey>
    {
        /// <summary>
        /// Emits once the initial load from the database has finished.
        /// </summary>
        IObservable<Unit> InitObservable { get; }
        /// <summary>
        /// Emits when initialisation is forced again, not just on the first load.
        /// </summary>
        IObservable<Unit> ForceInitObservable { get; }

        Task<bool> HasCachedItemsAsync();
        Task<int> GetRemainCountAsync();
        Task<IEnumerable<TItem>> GetAllAsync();
        Task<TItem> GetByKeyAsync(TKey key);

        /// <summary>
        /// Returns the added and updated counts for the batch.
        /// </summary>
        Task<(int Added, int Updated)> AddOrUpdate(IEnumerable<TItem> items);
        Task<bool> AddOrUpdate(TItem item);

        Task<bool> Remove(TKey key);
        Task<bool> Remove(TItem item);

        /// <summary>
        /// Returns how many of the given keys were actually removed, which may be fewer than
        /// requested.
        /// </summary>
        Task<int> Remove(IEnumerable<TKey> keys);
        Task<int> Remove(IEnumerable<TItem> keys);

        /// <summary>
        /// Returns the number of removed rows; an empty cache gives zero.
        /// </summary>
        Task<int> RemoveAll();
    }

    /// <summary>
    /// Adds reading items back by a time interval on top of the keyed cache.
    /// </summary>
    public interface ITemporalDbCache<in TKey, TItem> : IDbCache<TKey, TItem>
        where TKey : IEquatable<TKey>
        where TItem : IItemModel<TKey>
    {
        Task<IList<TItem>> GetByIntervalAsync(DateTimeInterval interval);
    }


    /// <summary> Main two states: Loading && Actual </summary>
    public enum IntervalLoadingState
    {
        Intact, //Request is intact
        Loading, //Still waiting for status from back
        CachedOnly, //Whole request finished successfully (even if in actual request there is less items or more items than in cache)
        Actual, //Whole request finished successfully and cache totally equal actual request
        /// <summary>
        /// The cache is left as it was when this state is reached.
        /// </summary>
        Error, //Last request finished with unknown error - no update cache operation
    }
    
    public enum RepositoryState
    {
        Intact,        //Object created, init not finished
        Initialized,   //Initial caching from DB created
        Suspended,     //There is no listener, polling suspended
        StartPolling,  //First call to back: start polling
        Polling,       //Status during polling
        /// <summary>
        /// After a timeout this state leads back to StartPolling.
        /// </summary>
        PollingError,  //Error has occured, timeouts -> StartPolling
    }


}
