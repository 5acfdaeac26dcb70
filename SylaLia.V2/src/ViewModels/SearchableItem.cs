/*
 * Wraps an item with a lowercased, punctuation-free copy of its text for search matching.
 */
using System;
using System.Text.RegularExpressions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels
{
    public class SearchableItem<T> : SelectableItem<T>
    {
        public SearchableItem(T item) : base(item)
        {
            // Removes whitespace runs and the characters - . , ( ), so "New-York (City)" becomes
            // "newyorkcity".
            this.ValueForSearch = Regex.Replace(this.Value.ToLowerInvariant(),
                 "(\\s+)|([-.,\\(\\)])", string.Empty
             );
        }

        public string ValueForSearch { get; }
    }
}
