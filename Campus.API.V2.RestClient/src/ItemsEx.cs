/*
 * Filters item sequences. One check asks whether any item has a non-default id. Two collectors
 * drop default, keyless or rejected items and remove items with duplicate keys.
 */
using Campus.API.V2.RestClient.DTOs;
using System;
using System.Collections.Generic;
using System.Linq;
using Campus.Common.SharedHelpers.Extensions;

namespace Campus.API.V2.RestClient
{
    public static class ItemsEx
    {
        public static bool NotNullAndHasNotDefault<TItem>(this IEnumerable<TItem> source)
            where TItem : IdModel => source.NotNullAndAny(i => !i.IsDefaultIdModel());

        public static IReadOnlyCollection<TItem> VerifyAndCollectToCollection<TKey, TItem>(
            this IEnumerable<TItem> source,
            Func<TItem, bool> optionalPredicate = null)
        where TKey : IEquatable<TKey>
        where TItem : class, IItemModel<TKey>
        {
            if (source == null)
            {
                // A null source gives null, not an empty collection.
                return null;
            }

            // A null predicate accepts every item. Distinct keeps the first item of each duplicate
            // group and keeps the input order.
            return source.Where(s => !s.IsDefault() && s.Key != null && (optionalPredicate?.Invoke(s) ?? true))
                         .Distinct(new KeyEqualityComparer<TKey, TItem>())
                         .ToList()
                         .AsReadOnly();
        }

        public static IReadOnlyCollection<TItem> VerifyAndCollectToCollection<TKey, TItem>(
            this IEnumerable<TItem> source,
            Func<TItem, TKey> keySelector,
            Func<TItem, bool> optionalPredicate = null)
        where TKey : IEquatable<TKey>
        where TItem : class
        {
            if (source == null)
            {
                return null;
            }

            // Each key is computed once and paired with its item, so the selector runs for every
            // item, including items the filter then drops.
            return source.Select(i => (Key: keySelector.Invoke(i), Item: i))
                         .Where(t => !t.Item.IsDefault() && t.Key != null && (optionalPredicate?.Invoke(t.Item) ?? true))
                         .Distinct(new KeyTupleEqualityComparer<TKey, TItem>())
                         .Select(t => t.Item)
                         .ToList()
                         .AsReadOnly();
        }
    }
}
