/*
 * Merges a changing set of interval streams into one list of each stream's latest interval, in
 * source order. Sources are held in a DynamicData source list. Every add or remove rebuilds a
 * combination over the whole set and switches to it. The result backs InternalList, which the
 * Subscribe, Joined, Current and ToString members read.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Kernel;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;

namespace SylaLia.V2.Models
{
    /// <summary>
    /// Combines many interval streams into one list, re-emitted whenever any source emits or the
    /// set of sources changes.
    /// </summary>
    public class IntervalCollection : ReactiveObject, IObservable<IList<DateTimeInterval>>
    {
        private readonly SourceList<IObservable<DateTimeInterval>> intervalSources;
        private readonly IObservable<IList<DateTimeInterval>> intervalCollectionObservable;
        [ObservableAsProperty] private IList<DateTimeInterval> InternalList { get; }

        public IntervalCollection()
        {
            intervalSources = new SourceList<IObservable<DateTimeInterval>>();
            // Subscribers get the current list first, then every later replacement.
            intervalCollectionObservable = this.WhenAnyValue(x => x.InternalList);

            // Each change re-emits the full source collection. CombineLatest emits only after
            // every source has produced a value, so a newly added silent source holds back updates
            // until it emits. With no sources, an empty list is emitted directly. Switch drops the
            // previous combination's subscription.
            intervalSources
                .Connect()
                .ToCollection()
                .Select(x => x.Count == 0
                    ? Observable.Return<IList<DateTimeInterval>>(new List<DateTimeInterval>())
                    : Observable.CombineLatest( x ))
                .Switch()
                .StartWith(new List<DateTimeInterval>())
                .Do(x => this.Logger().Debug("new Intervals: {Items}", x))
                .ToPropertyEx(this, x => x.InternalList);
        }

        public void Add(IObservable<DateTimeInterval> intervalSource)
        {
            // Adding the same stream twice stores it twice.
            intervalSources.Add(intervalSource);
        }

        public void Remove(IObservable<DateTimeInterval> intervalSource)
        {
            intervalSources.Remove(intervalSource);
        }

        /// <summary>
        /// Recomputed on each read from the latest list.
        /// </summary>
        public IList<DateTimeInterval> Joined => InternalList.FullJoin();

        /// <summary>
        /// Wraps the list at read time as a read-only view.
        /// </summary>
        public IEnumerable<DateTimeInterval> Current => InternalList.AsList().AsReadOnly();

        public IDisposable Subscribe(IObserver<IList<DateTimeInterval>> observer)
        {
            return intervalCollectionObservable.Subscribe(observer);
        }

        public override string ToString()
        {
            // Uses each interval's ToString, separated by commas.
            return string.Join(",", InternalList);
        }
    }
}
