/*
 * Equality comparer for items without a Key of their own; a caller-supplied delegate extracts one.
 * Null, reference and runtime-type checks come first, and only then are the selected keys compared
 * with the default comparer. Hashes use the same selected key.
 */
using System;
using System.Collections.Generic;

namespace Campus.API.V2.RestClient.DTOs
{
    public class KeySelectorEqualityComparer<TKey, TItem> : IEqualityComparer<TItem>
        where TKey : IEquatable<TKey>
        where TItem : class
    {
        /// <summary>
        /// Invoked anew on every Equals and GetHashCode call and never cached, so a selector that
        /// returns different keys for an unchanged item breaks hash lookups.
        /// </summary>
        private readonly Func<TItem, TKey> keySelector;
        public KeySelectorEqualityComparer(Func<TItem, TKey> keySelector)
        {
            this.keySelector = keySelector;
        }
        public bool Equals(TItem? x, TItem? y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            if (x.GetType() != y.GetType()) return false;
            return EqualityComparer<TKey>.Default.Equals(keySelector.Invoke(x), keySelector.Invoke(y));
        }

        public int GetHashCode(TItem obj)
        {
            return EqualityComparer<TKey>.Default.GetHashCode(keySelector.Invoke(obj));
        }
    }
}
