/*
 * Stores items of one model type in a SQLite table as UTF-8 JSON bytes keyed by the item's key,
 * and reads them back. Writes build rows through CreateCachedItem and reads rebuild items through
 * GetItemFromCached, so overriding the two Unsafe methods changes the stored format. Every
 * mutating method waits on one semaphore per handler instance, while counts and reads take no
 * lock. Most database calls go through the base class's AttemptAndRetry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;
using DynamicData.Kernel;
using SQLite;

namespace SylaLia.V2.Services.ItemsCache
{
    /// <summary>
    /// The new() constraint lets CreateCachedItemUnsafe build rows; Key and Data are the only row
    /// properties this class sets.
    /// </summary>
    public class DbCacheHandler<TKey, TItem, TCachedItem> : AbstractDbCache<TCachedItem>, IDbCache<TKey, TItem>
        where TKey : IEquatable<TKey>
        where TItem : class, IItemModel<TKey>
        where TCachedItem : class, ICachedItemModel<TKey, TItem>, new()
    {
        /// <summary>
        /// Serializes writes made through this instance: each mutating method waits here and
        /// releases in finally, so a batch AddOrUpdate cannot interleave its key read with another
        /// write.
        /// </summary>
        private readonly SemaphoreSlim dbLock = new SemaphoreSlim(1, 1);

        public DbCacheHandler(JsonSerializerOptions serializerOptions)
        {
            this.SerializerOptions = serializerOptions;
        }

        protected JsonSerializerOptions SerializerOptions { get; }

        public async Task<bool> HasCachedItemsAsync()
        {
            var count = await GetRemainCountAsync().ConfigureAwait(false);
            return count > 0;
        }

        /// <summary>
        /// HasCachedItemsAsync relies on this count; an exception from the query is not caught
        /// here.
        /// </summary>
        public async Task<int> GetRemainCountAsync()
        {
            var connection = await this.AsyncConnection;

            return await AttemptAndRetry(() => connection.Table<TCachedItem>().CountAsync()).ConfigureAwait(false);
        }

        /// <summary>
        /// Conversion runs through PLINQ and is deferred until the caller enumerates, with no order
        /// guarantee. A row that fails to deserialize becomes a null element; only a failed load
        /// returns null.
        /// </summary>
        public async Task<IEnumerable<TItem>> GetAllAsync()
        {
            var connection = await this.AsyncConnection;

            try
            {
                var models = await AttemptAndRetry(() => connection.Table<TCachedItem>().ToListAsync())
                    .ConfigureAwait(false);

                return models.AsParallel().Select(GetItemFromCached);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return  null;
        }

        /// <summary>
        /// FindAsync yields null for a missing key, which maps to default here; this lookup does
        /// not go through AttemptAndRetry.
        /// </summary>
        public async Task<TItem> GetByKeyAsync(TKey key)
        {
            var connection = await this.AsyncConnection;

            try
            {
                var cachedItem = await connection.FindAsync<TCachedItem>(key).ConfigureAwait(false);

                return !cachedItem.IsDefault() ? GetItemFromCached(cachedItem) : default;
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return default;
        }

        /// <summary>
        /// Splits input into inserts and updates by comparing with stored keys. Example: input A,
        /// B, C with stored B, D gives inserts A and C, update B, D untouched, and (2, 1) when both
        /// calls report row counts. Null items are dropped, duplicate keys make ToDictionary throw
        /// before the lock, and null or empty input returns (0, 0).
        /// </summary>
        public async Task<(int Added, int Updated)> AddOrUpdate(IEnumerable<TItem?>? items)
        {
            var connection = await this.AsyncConnection;

            var newItems = items?.Where(c => c != null).ToDictionary(c => c!.Key);
            if(newItems.IsNullOrEmpty()) return default;

            // Taken before the key read so no other write through this handler changes the table
            // between that read and the inserts.
            await dbLock.WaitAsync();

            try
            {
                var existingKeys = await AttemptAndRetry(() => connection.QueryScalarsAsync<TKey>($"select Key from {TableName}")).ConfigureAwait(false);

                var newItemsKeysArray = newItems.Keys.AsArray();

                var insertKeys = newItemsKeysArray.Except(existingKeys).Distinct();
                var updateKeys = newItemsKeysArray.Intersect(existingKeys).Distinct();

                // CreateCachedItem yields null, after logging, for an item that fails to
                // serialize.
                var itemsToAdd = insertKeys.AsParallel().Select(key => CreateCachedItem(newItems[key])).VerifyAndCollectToArray();
                var itemsToUpdate = updateKeys.AsParallel().Select(key => CreateCachedItem(newItems[key])).VerifyAndCollectToArray();

                var addedCount = 0;
                var updatedCount = 0;

                if (itemsToAdd.NotNullAndAny())
                {
                    // The false argument tells SQLite-net not to wrap the batch in its own
                    // transaction.
                    addedCount = await AttemptAndRetry(() => connection.InsertAllAsync(itemsToAdd, false)).ConfigureAwait(false);
                }

                if (itemsToUpdate.NotNullAndAny())
                {
                    updatedCount = await AttemptAndRetry(() => connection.UpdateAllAsync(itemsToUpdate, false)).ConfigureAwait(false);
                }

                return (addedCount, updatedCount);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            finally
            {
                dbLock.Release();
            }

            return default;
        }

        public async Task<int> RemoveAll()
        {
            var connection = await this.AsyncConnection;

            await dbLock.WaitAsync();

            try
            {
                var count = await AttemptAndRetry(() => connection.DeleteAllAsync<TCachedItem>()).ConfigureAwait(false);

                return count;
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            finally
            {
                dbLock.Release();
            }

            return 0;
        }

        /// <summary>
        /// Skips the key comparison and lets INSERT OR REPLACE handle new and existing keys alike.
        /// Returns false for a null item, a serialization failure or a logged database error.
        /// </summary>
        public async Task<bool> AddOrUpdate(TItem? item)
        {
            var connection = await this.AsyncConnection;

            if(item.IsDefault()) return false;

            await dbLock.WaitAsync();

            try
            {
                var cachedItem = CreateCachedItem(item);
                if (cachedItem.IsDefault()) return false;

                var res = await AttemptAndRetry(() => connection.InsertOrReplaceAsync(cachedItem)).ConfigureAwait(false);

                return res > 0;
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            finally
            {
                dbLock.Release();
            }

            return false;
        }

        /// <summary>
        /// The Remove overloads catch nothing, so a database error reaches the caller; the lock is
        /// still released in finally.
        /// </summary>
        public async Task<bool> Remove(TKey? key)
        {
            if(key is null) return false;

            var connection = await this.AsyncConnection;

            await dbLock.WaitAsync();

            try
            {
                var res = await AttemptAndRetry(() => connection.Table<TCachedItem>().DeleteAsync(i => i.Key.Equals(key))).ConfigureAwait(false);
                return res > 0;
            }
            finally
            {
                dbLock.Release();
            }
        }

        public async Task<bool> Remove(TItem? item)
        {
            if(item.IsDefault()) return false;

            var connection = await this.AsyncConnection;

            await dbLock.WaitAsync();

            try
            {
                var res = await AttemptAndRetry(() => connection.Table<TCachedItem>().DeleteAsync((i) => i.Key.Equals(item.Key))).ConfigureAwait(false);
                return res > 0;
            }
            finally
            {
                dbLock.Release();
            }
        }

        /// <summary>
        /// Duplicate keys collapse in the set; null or empty input returns 0 without taking the
        /// lock.
        /// </summary>
        public async Task<int> Remove(IEnumerable<TKey?>? keys)
        {
            var keysSet = keys?.ToHashSet();

            if (keysSet.IsNullOrEmpty()) return 0;

            var connection = await this.AsyncConnection;

            await dbLock.WaitAsync();

            try
            {
                return await AttemptAndRetry(() => connection.Table<TCachedItem>().DeleteAsync(i => keysSet.Contains(i.Key))).ConfigureAwait(false);
            }
            finally
            {
                dbLock.Release();
            }
        }

        /// <summary>
        /// Matches stored rows by key only, so a row is deleted even if its data differs from the
        /// passed item.
        /// </summary>
        public async Task<int> Remove(IEnumerable<TItem>? items)
        {
            var itemsArray = items?.ToArray();

            if(itemsArray.IsNullOrEmpty()) return 0;

            var connection = await this.AsyncConnection;

            await dbLock.WaitAsync();

            try
            {
                // A Contains over the captured set of item keys is left to SQLite-net to translate
                // into a SQL IN clause.
                var itemKeys = itemsArray.Select(x => x.Key).ToHashSet();
                return await AttemptAndRetry(() => connection.Table<TCachedItem>().DeleteAsync(i => itemKeys.Contains(i.Key))).ConfigureAwait(false);
            }
            finally
            {
                dbLock.Release();
            }
        }

        /// <summary>
        /// A row with an empty Data array gives default. Any exception from the Unsafe step,
        /// including from a null Data, is logged and also gives default.
        /// </summary>
        protected TItem? GetItemFromCached([AllowNull] TCachedItem cachedItem)
        {
            if (cachedItem != null && cachedItem.Data?.Length == 0) return default;

            try
            {
                return GetItemFromCachedUnsafe(cachedItem);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return default;
        }

        /// <summary>
        /// Decodes Data as UTF-8 and deserializes it to TItem; it may throw, and GetItemFromCached
        /// handles that.
        /// </summary>
        protected virtual TItem? GetItemFromCachedUnsafe([AllowNull] TCachedItem cachedItem)
        {
            return JsonSerializer.Deserialize<TItem>(Encoding.UTF8.GetString(cachedItem.Data), SerializerOptions);
        }

        private TCachedItem? CreateCachedItem(TItem? item)
        {
            if(item.IsDefault()) return default;

            try
            {
                return CreateCachedItemUnsafe(item);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return default;
        }

        /// <summary>
        /// Serializes with the item's runtime type rather than TItem, so properties of a derived
        /// type stay in the JSON.
        /// </summary>
        protected virtual TCachedItem CreateCachedItemUnsafe(TItem item)
        {
            var jsonData = JsonSerializer.Serialize(item, item.GetType(), SerializerOptions);
            var bytes = Encoding.UTF8.GetBytes(jsonData);

            var cachedItem = new TCachedItem
            {
                Key = item.Key,
                Data = bytes,
            };

            return cachedItem;
        }

        public async Task<int> Wipe()
        {
            var count = await RemoveAll();

            Logger.Information("Wiped {Count} cached items", count);

            return count;
        }
    }

    #region Cache Item Models

    /// <summary>
    /// Each Table attribute names the SQLite table after its class, so renaming a class points it
    /// at a different table.
    /// </summary>
    [Table(nameof(ScheduleCacheItem))]
    public class ScheduleCacheItem : TemporalCachedItemModelBase<Guid, ScheduleEventData>
    {
        public ScheduleEventType ScheduleType { get; set; }

        /// <summary>
        /// SQLite-net skips this property, so it is neither stored as a column nor filled when a
        /// row is read.
        /// </summary>
        [SQLite.Ignore]
        public DateTimeOffset ScheduledAt { get; set; }
    }

    [Table(nameof(CachedFileInfoCacheItem))]
    public class CachedFileInfoCacheItem : CachedItemModelBase<Guid, CachedFileInfo>
    {

    }

    [Table(nameof(OrganizationCacheItem))]
    public class OrganizationCacheItem : CachedItemModelBase<Guid, Organization>
    {

    }

    [Table(nameof(GroupCacheItem))]
    public class GroupCacheItem : CachedItemModelBase<Guid, GroupData>
    {

    }

    [Table(nameof(SubjectCacheItem))]
    public class SubjectCacheItem : CachedItemModelBase<Guid, SubjectData>
    {

    }

    [Table(nameof(CourseGradesCacheItem))]
    public class CourseGradesCacheItem : TemporalCachedItemModelBase<Guid, AverageGradesItemModel>
    {

    }

    [Table(nameof(EventGradeCacheItem))]
    public class EventGradeCacheItem : TemporalCachedItemModelBase<Guid, EventGradeData>
    {

    }

    [Table(nameof(TestStatusCacheItem))]
    public class TestStatusCacheItem : CachedItemModelBase<Guid, ViewModels.TestStatusPlain>
    {

    }

    [Table(nameof(ParticipateTestCacheItem))]
    public class ParticipateTestCacheItem : CachedItemModelBase<Guid, Models.Test.ParticipateTestPlain>
    {

    }

    [Table(nameof(TeacherParticipantCacheItem))]
    public class TeacherParticipantCacheItem : CachedItemModelBase<Guid, TeacherParticipantData>
    {

    }

    [Table(nameof(PushNotificationCacheItem))]
    public class PushNotificationCacheItem : TemporalCachedItemModelBase<Guid, Models.Notifications.PushNotificationData>
    {

    }

    [Table(nameof(VisitedItemCache))]
    public class VisitedItemCache : CachedItemModelBase<Guid, ViewModels.VisitedItem>
    {

    }

    #endregion
}
