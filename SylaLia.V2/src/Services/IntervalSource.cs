/*
 * Presents one date interval's filtered view of a shared items source. The constructor forks the
 * full source with this object as the interval provider, so the fork's filter and the repository
 * loading follow the Interval property. Refresh delegates to the full source, and Dispose releases
 * the fork. State is assigned from outside and republished through StateCnx.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using SylaLia.V2.Models;
using SylaLia.V2.ViewModels;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;

namespace SylaLia.V2.Services
{
    /// <summary>
    /// Tells listeners which interval changed its loading state and what the new state is.
    /// </summary>
    public class IntervalLoadingStateChangedArgs : EventArgs
    {
        public DateTimeInterval Interval { get; }
        public ItemsCache.IntervalLoadingState State { get; }

        public IntervalLoadingStateChangedArgs(DateTimeInterval interval, ItemsCache.IntervalLoadingState state) {
            Interval = interval;
            State = state;
        }
    }

    public class IntervalSource<TKey, TItem, TItemVm> : ReactiveObject, IIntervalSource<TKey, TItem, TItemVm>
        where TKey : IEquatable<TKey>
        where TItem : IItemModel<TKey>
        where TItemVm : IVmFor<TItem> {
        private readonly CompositeDisposable lifetime;
        private readonly Func<Task> refreshFunc;
        
        [Reactive] public DateTimeInterval Interval { get; set; }
        public Task Refresh() => refreshFunc.Invoke();
        private ILogger Logger { get; }

        public IntervalSource(DateTimeInterval initialInterval, IItemsSource<TKey, TItem, TItemVm> fullSource) {
            // The log tag names the last generic argument, which is TItemVm.
            var genericType = GetType().GetGenericArguments().LastOrDefault()?.Name;
            Logger = Log.Logger.WithTag($"{GetType().Name}<{genericType}>:");
            Interval = initialInterval;
            lifetime = new CompositeDisposable();
            // Fork subscribes to this object as an interval stream and registers it; the fork's
            // disposable is tied to lifetime, so Dispose undoes the registration.
            fullSource.Fork(this, out var source).DisposeWith(lifetime);
            refreshFunc = fullSource.Refresh;
            Source = source;
        }

        public IObservableCache<TItemVm, TKey> Source { get; }

        /// <summary>
        /// Emits on each count change: true while the filtered cache holds at least one item.
        /// </summary>
        public IObservable<bool> HasItems => Source.CountChanged.Select(count => count > 0);

        public IObservable<ItemsCache.IntervalLoadingState> StateCnx => this.WhenAnyValue(x => x.State).AsObservable();
        [Reactive] public ItemsCache.IntervalLoadingState State { get; set; }

        /// <summary>
        /// WhenAnyValue emits the current Interval immediately and then every change, so each
        /// subscriber starts with the initial interval.
        /// </summary>
        public IDisposable Subscribe(IObserver<DateTimeInterval> observer) {
            return this.WhenAnyValue(x => x.Interval).AsObservable().Subscribe(observer);
        }

        public void Dispose() => lifetime.Dispose();
    }
}
