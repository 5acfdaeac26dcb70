/*
 * Lets the user pick a phone country code. The source list is filtered by the throttled Query and
 * bound to Countries on the main thread. Picking an item, either through its own command or by
 * submitting a query, invokes the supplied callback and pops the page. The callback is cleared
 * when Lifetime is disposed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Campus.Common.SharedHelpers.Extensions;
using DynamicData;
using DynamicData.Binding;
using SylaLia.Plugin.PhoneNumber;
using SylaLia.V2.Services;
using static DynamicData.ObservableListEx;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels
{
    public class CodeSelectionVm : FactoryVm
    {
        private readonly ObservableCollectionExtended<SelectableCountryCode> source;
        private readonly ReadOnlyObservableCollection<SelectableCountryCode> countries;
        private Action<CountryCode> selected;

        public CodeSelectionVm(PhoneNumberUtil phoneNumberUtil, Action<CountryCode> selected)
        {
            this.selected = selected;

            // The filter is rebuilt only after typing pauses for 250 ms, not on every keystroke.
            var predicate = this
                .WhenAnyValue(p => p.Query)
                .Throttle(TimeSpan.FromMilliseconds(250), RxApp.TaskpoolScheduler)
                .Select(CreatePredicate);

            source = new ObservableCollectionExtended<SelectableCountryCode>();
            // Publish lets the selection subscription and the binding share one filtered pipeline.
            // Nothing flows until Connect below.
            var codeCollectionChanges = source
                .ToObservableChangeSet()
                .Filter(predicate)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out countries)
                .Publish();

            // MergeMany listens to the command of every item currently in the filtered list.
            // Take(1) handles only the first selection and then unsubscribes.
            codeCollectionChanges
                .MergeMany(i => i.RequestSelectionCommand)
                .Take(1)
                .Subscribe(i => ProcessSelection(i.Item))
                .DisposeWith(Lifetime);

            codeCollectionChanges
                .Connect()
                .DisposeWith(Lifetime);

            ApplyQueryCommand = ReactiveCommand.Create<string, Unit>(
                    query =>
                    {
                        Query = query;

                        // Enter picks the first match for this query; the displayed list is
                        // throttled, so the source is filtered here directly.
                        var first = source
                            .Where(CreatePredicate(query))
                            .ToArray()
                            .FirstSafe();

                        if (!first.IsDefault())
                        {
                            ProcessSelection(first.Item);
                        }

                        return Unit.Default;
                    });

            // With selected set to null, any later selection skips the callback, since
            // ProcessSelection invokes it null-conditionally.
            Lifetime.Add(Disposable.Create(() =>
            {
                this.selected = null;
            }));

            // Items are added after the pipeline is connected, so they pass through the filter.
            // The order is higher Priority first, then alphabetical by Name.
            source.AddRange(
                phoneNumberUtil.CountriesCodes
                    .OrderByDescending(c => c.Priority)
                    .ThenBy(c => c.Name)
                    .Select(c => new SelectableCountryCode(c)));

            // A null or empty query, which is the initial state, matches every item. Otherwise the
            // lowercased query must be contained in ValueForSearch, so "Uk" is matched as "uk".
            Func<SelectableCountryCode, bool> CreatePredicate(string filterValue) => item
                => string.IsNullOrEmpty(filterValue)
                   || item.ValueForSearch.Contains(filterValue.ToLowerInvariant());
        }

        /// <summary>
        /// The callback runs before the page is popped.
        /// </summary>
        private void ProcessSelection(CountryCode countryCode)
        {
            selected?.Invoke(countryCode);
            NavigationService.Navigate(NavigationRequest.Pop());
        }

        public ReadOnlyObservableCollection<SelectableCountryCode> Countries => countries;

        [Reactive]
        public string Query { get; set; }

        public ReactiveCommand<string, Unit> ApplyQueryCommand { get; }
    }
}
