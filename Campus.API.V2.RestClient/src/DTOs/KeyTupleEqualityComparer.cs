/*
 * Compares (key, item) pairs. Pairs holding the same item reference are equal at once, and pairs
 * where exactly one item is null are not. All remaining pairs compare by key, and hashes use only
 * the key.
 */
using System;
using System.Collections.Generic;

namespace Campus.API.V2.RestClient.DTOs
{
    public class KeyTupleEqualityComparer<TKey, TItem> : IEqualityComparer<(TKey Key, TItem Item)>
        where TKey : IEquatable<TKey>
        where TItem : class
    {
        public bool Equals((TKey Key, TItem Item) x, (TKey Key, TItem Item) y)
        {
            if (ReferenceEquals(x.Item, y.Item)) return true;
            if (ReferenceEquals(x.Item, null)) return false;
            if (ReferenceEquals(y.Item, null)) return false;
            if (x.GetType() != y.GetType()) return false;
            // Resolves to the static object.Equals, which boxes value-type keys and then calls
            // their Equals override.
            return Equals(x.Key, y.Key);
        }

        public int GetHashCode((TKey Key, TItem Item) t)
        {
            return EqualityComparer<TKey>.Default.GetHashCode(t.Key);
        }
    }
}
