/*
 * Extension methods that keep an ILoadingVm's LoadingDataState in step with its data sources. Each
 * overload combines the latest source state with whether items exist and maps the pair to a state.
 * It drops Ignore results and repeats, then assigns the result. The returned IDisposable ends that
 * subscription. The interval overload also turns an offline Error into NoInternet, throttles, and
 * assigns on the main thread. InDataState groups the two states that mean loading has finished.
 */
using System;
using System.Reactive.Linq;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ItemsCache;
using ReactiveUI;

namespace SylaLia.V2.ViewModels
{
    public static class LoadingVmEx
    {
        public static IDisposable WireUpLoadingState(this ILoadingVm loadingVm, 
            IRepositoryState repositoryState,
            IObservable<CacheItemsState> cacheItemsState)
        {
            // CombineLatest emits only after both the repository state and the cache state have
            // produced a value, then emits again on each change of either.
            return repositoryState
                .StateCnx.CombineLatest(
                    cacheItemsState.DistinctUntilChanged(),
                    (sourceState, itemsState) =>
                    {
                        // The first matching case wins. For example, PollingError with NoItems
                        // gives Error, while PollingError with HasItems gives HasData, so cached
                        // items hide a polling error.
                        switch (sourceState)
                        {
                            case RepositoryState.Intact:
                            case RepositoryState.Initialized:
                                return LoadingDataState.Initializing;

                            case RepositoryState.StartPolling:
                            case RepositoryState.Polling when itemsState == CacheItemsState.Intact:
                                return LoadingDataState.Loading;

                            case RepositoryState.Polling when itemsState == CacheItemsState.NoItems:
                                return LoadingDataState.NoData;

                            case RepositoryState.PollingError when itemsState != CacheItemsState.HasItems:
                                return LoadingDataState.Error;

                            case RepositoryState.Polling when itemsState == CacheItemsState.HasItems:
                            case RepositoryState.PollingError when itemsState == CacheItemsState.HasItems:
                                return LoadingDataState.HasData;

                            // Any pair not listed maps to Ignore, which is filtered out, so the
                            // last published state stays.
                            default:
                                return LoadingDataState.Ignore;
                        }
                    })
                .Where(s => s != LoadingDataState.Ignore)
                .DistinctUntilChanged()
                .Subscribe(s => loadingVm.LoadingDataState = s);
        }

        public static IDisposable WireUpLoadingState(this ILoadingVm loadingVm,
            IObservable<bool> connectivity,
            IIntervalLoadingState intervalState,
            IObservable<bool> hasItemsObservable)
        {
            // Maps the interval state using only whether items exist. Existing items turn Loading,
            // CachedOnly, Actual and Error into HasData.
            return intervalState
                .StateCnx.CombineLatest(hasItemsObservable,
                    (sourceState, hasItems) =>
                    {
                        switch (sourceState)
                        {
                            case IntervalLoadingState.Intact:
                                return LoadingDataState.Initializing;

                            // While a reload runs, items already present are shown as data instead
                            // of a loading state.
                            case IntervalLoadingState.Loading:
                                return hasItems
                                    ? LoadingDataState.HasData
                                    : LoadingDataState.Loading;
                            
                            case IntervalLoadingState.CachedOnly:
                            case IntervalLoadingState.Actual:
                                return hasItems
                                    ? LoadingDataState.HasData
                                    : LoadingDataState.NoData;

                            // Without items the state stays Error here; the connectivity step
                            // below turns it into NoInternet when offline.
                            case IntervalLoadingState.Error:
                                return hasItems
                                    ? LoadingDataState.HasData
                                    : LoadingDataState.Error;

                            // Ignore is dropped before the connectivity merge. The throttle then
                            // publishes a state only after 200 ms without a newer one.
                            default: return LoadingDataState.Ignore;
                        }
                    })
                .Where(s => s != LoadingDataState.Ignore)
                .CombineLatest(connectivity, 
                    (loadingState, hasInternet) => 
                        loadingState == LoadingDataState.Error && !hasInternet
                            ? LoadingDataState.NoInternet
                            : loadingState)
                .DistinctUntilChanged()
                .Throttle(TimeSpan.FromMilliseconds(200))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(s => loadingVm.LoadingDataState = s);
        }

        /// <summary>
        /// True for NoData and HasData, meaning loading finished with a definite answer about
        /// items.
        /// </summary>
        public static bool InDataState(this LoadingDataState state)
        {
            return state == LoadingDataState.NoData || state == LoadingDataState.HasData;
        }
    }
}
