/*
 * Holds one cached item as a SQLite row keyed by Key, with the item as bytes in Data and a
 * BeginTime and EndTime pair stored as long values.
 */
using System;
using Campus.API.V2.RestClient.DTOs;
using SQLite;

namespace SylaLia.V2.Models
{
    public class TemporalCachedItemModelBase<TKey, TItem>
        : ITemporalCachedItemModel<TKey, TItem>
        where TKey : IEquatable<TKey>
        where TItem : IItemModel<TKey>
    {
        [PrimaryKey]
        public TKey Key { get; set; }

        public byte[] Data { get; set; }

        public long BeginTime { get; set; }

        public long EndTime { get; set; }
    }
}
