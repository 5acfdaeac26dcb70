/*
 * Shows a list of options in an overlay and reports the one the user picks. SetItems wraps any
 * values as SingleSelectOption rows. When the list is assigned, the view model records the
 * pre-selected row and watches each row's IsSelected, so selecting one row deselects the previous
 * one. Each user selection is published as that row's ContextObject on SelectedItemObservable and
 * hides the overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;

namespace SylaLia.V2.ViewModels
{
    public class SingleSelectOption : ReactiveObject
    {
        public string Name { get; set; }

        [Reactive] public bool IsSelected { get; set; }

        public object ContextObject { get; set; }

        public ReactiveCommand<Unit, SingleSelectOption> SelectCommand { get; }


        /// <summary>
        /// SelectCommand returns its own option, so a consumer can map a tap back to the row.
        /// </summary>
        public SingleSelectOption() =>
            SelectCommand = ReactiveCommand.Create(() => this);
    }

    public class SingleSelectOverlayVm : HideActionOverlayVm
    {
        [Reactive] public string Title { get; set; }

        [Reactive] private SingleSelectOption SelectedOption { get; set; }
        [Reactive] public IReadOnlyList<SingleSelectOption> Items { get; private set; }
        public IObservable<object> SelectedItemObservable { get; }
        /// <summary>
        /// True only while the pre-selected row is being recorded, so that assignment is not taken
        /// as a user choice.
        /// </summary>
        private bool _assigningItems;

        public SingleSelectOverlayVm(Func<Task> hideFunc) : base(hideFunc)
        {
            this.WhenAnyValue(x => x.Items)
                .Where(x => !x.IsDefault())
                .Subscribe(items =>
                {
                    // WhenAnyValue emits synchronously when the property is set, so the flag is
                    // already true when SelectedItemObservable sees the pre-selected row.
                    _assigningItems = true;
                    SelectedOption = items.FirstOrDefault(x => x.IsSelected);
                    _assigningItems = false;

                    foreach (var item in items.ToArray())
                    {
                        // Skip(1) ignores the value present at subscription. Only a row turning
                        // selected acts, and it clears the previous row first, so at most one row
                        // stays selected.
                        item.WhenAnyValue(x => x.IsSelected)
                            .Skip(1)
                            .Where(x => x)
                            .Subscribe(_ =>
                            {
                                if (SelectedOption != null)
                                    SelectedOption.IsSelected = false;
                                
                                SelectedOption = item;
                            });
                    }
                });

            // Every non-default selection, except the pre-selected one at list assignment, is
            // published as its ContextObject and hides the overlay.
            SelectedItemObservable = this.WhenAnyValue(x => x.SelectedOption)
                                         .Where(x => !x.IsDefault() && !_assigningItems)
                                         .Select(x=>x.ContextObject);

            SelectedItemObservable
                   .Do(x => Log.Logger.Debug("SelectedItemObservable do {Val}", x))
                   .Subscribe(_ => Hide());

        }

        /// <summary>
        /// Each value becomes a row named by nameSelector, and a row starts selected when
        /// preSelected equals it. For a reference type the default selects nothing. For a value
        /// type the default is a real value, so an item equal to, say, 0 starts selected.
        /// </summary>
        public void SetItems<TItem>(IEnumerable<TItem> items, Func<TItem, string> nameSelector, TItem preSelected = default)
        {
            Items = items
                   .Select(x => new SingleSelectOption
                    {
                        Name = nameSelector(x),
                        IsSelected = preSelected?.Equals(x) ?? false,
                        ContextObject = x
                    })
                   .ToList();
        }
    }
}
