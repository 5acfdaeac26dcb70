/*
 * Stores one cached item as a SQLite row, keyed by the primary-key property Key, with the item
 * held as bytes in Data.
 */
using System;
using Campus.API.V2.RestClient.DTOs;
using SQLite;

namespace SylaLia.V2.Models
{
    public class CachedItemModelBase<TKey, TItem>
        : ICachedItemModel<TKey, TItem>
        where TKey : IEquatable<TKey>
        where TItem : IItemModel<TKey>
    {
        [PrimaryKey]
        public TKey Key { get; set; }

        public byte[] Data { get; set; }
    }
}
