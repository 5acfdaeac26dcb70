/*
 * Holds results of loading items per date-time interval: each IntervalItemsResult carries one
 * interval with either its items or a fault flag, and IntervalItemsResults groups several of them
 * together with the keys of deleted items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;
using DynamicData.Kernel;

namespace SylaLia.V2.Services.ItemsCache
{
    public class IntervalItemsResult<TItem> where TItem : class, IItemModel
    {
        public DateTimeInterval Interval { get; private set; }
        public IEnumerable<TItem> Items { get; private set; }
        public bool IsFaulted { get; private set; }

        /// <summary>
        /// A faulted result leaves Items null, which AllItems treats as no items.
        /// </summary>
        public static IntervalItemsResult<TItem> Faulted(DateTimeInterval interval) => new IntervalItemsResult<TItem>
        {
            Interval = interval,
            IsFaulted = true,
        };

        public static IntervalItemsResult<TItem> FromEmpty(DateTimeInterval interval) => new IntervalItemsResult<TItem>
        {
            Interval = interval,
            Items =  System.Array.Empty<TItem>(),
        };

        public static IntervalItemsResult<TItem> FromItems(DateTimeInterval interval, IEnumerable<TItem> items) => new IntervalItemsResult<TItem>
        {
            Interval = interval,
            Items = items,
        };
    }

    public class IntervalItemsResults<TKey, TItem>
        where TKey : IEquatable<TKey>
        where TItem : class, IItemModel
    {
        public IEnumerable<IntervalItemsResult<TItem>> Results { get; private set; }

        public TItem[] AllItems => Results.SelectMany(x => x.Items ?? System.Array.Empty<TItem>()).AsArray();

        public IEnumerable<TKey> DeletedIds { get; private set; }

        /// <summary>
        /// With null Results, as on the shared Faulted instance, both flags are true. For
        /// FromEmpty, All over no results gives true and Any gives false, so IsAllFaulted is true
        /// while HasFaulted is false.
        /// </summary>
        public bool IsAllFaulted => Results?.All(x => x.IsFaulted) ?? true;
        public bool HasFaulted => Results?.Any(x => x.IsFaulted) ?? true;

        public static readonly IntervalItemsResults<TKey, TItem> Faulted = new IntervalItemsResults<TKey, TItem>();

        public static IntervalItemsResults<TKey, TItem> FromEmpty() => new IntervalItemsResults<TKey, TItem>
        {
            Results = System.Array.Empty<IntervalItemsResult<TItem>>(),
        };

        /// <summary>
        /// DeletedIds stays null when not passed.
        /// </summary>
        public static IntervalItemsResults<TKey, TItem> FromResult(IEnumerable<IntervalItemsResult<TItem>> items, IEnumerable<TKey> deletedIds = null) => new IntervalItemsResults<TKey, TItem>
        {
            Results = items,
            DeletedIds = deletedIds,
        };
    }
}
