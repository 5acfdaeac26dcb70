/*
 * Compares IItemModel items by Key. The same reference, or two nulls, counts as equal. A single
 * null does not, and neither do items of different runtime types. Otherwise the keys decide, and
 * hashes use only the key to match that rule.
 */
using System;
using System.Collections.Generic;

namespace Campus.API.V2.RestClient.DTOs
{
    public class KeyEqualityComparer<TKey, TItem> : IEqualityComparer<TItem>
        where TKey : IEquatable<TKey>
        where TItem : class, IItemModel<TKey>
    {
        public bool Equals(TItem? x, TItem? y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            if (x.GetType() != y.GetType()) return false;
            return EqualityComparer<TKey>.Default.Equals(x.Key, y.Key);
        }

        public int GetHashCode(TItem obj)
        {
            return EqualityComparer<TKey>.Default.GetHashCode(obj.Key);
        }
    }
}
