/*
 * Adds to the database cache handler a lookup of stored items whose time span overlaps a given
 * interval. It compares times stored as Unix milliseconds, using a query built from the cached
 * type's name. Rows are read through AttemptAndRetry and turned back into items with
 * GetItemFromCached.
 */
using Campus.API.V2.RestClient.DTOs;
using SylaLia.V2.Models;
using SQLite;
using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace SylaLia.V2.Services.ItemsCache
{
    public class TemporalDbCacheHandler<TKey, TItem, TCachedItem>
        : DbCacheHandler<TKey, TItem, TCachedItem>, ITemporalDbCache<TKey, TItem>
        where TKey : IEquatable<TKey>
        where TItem : class, IItemModel<TKey>
        where TCachedItem : class, ITemporalCachedItemModel<TKey, TItem>, new()
    {
        public TemporalDbCacheHandler(JsonSerializerOptions serializerOptions) : base(serializerOptions)
        {
        }

        public async Task<System.Collections.Generic.IList<TItem>> GetByIntervalAsync(DateTimeInterval interval)
        {
            // Awaited outside the try, so a failure to get the connection reaches the caller
            // instead of returning null.
            var asyncConnection = await AsyncConnection;
            try
            {
                var beginMilli = interval.BeginTime.ToUnixTimeMilliseconds();
                var endMilli = interval.EndTime.ToUnixTimeMilliseconds();

                StringBuilder builder = new StringBuilder("select * from ");
                builder.Append(typeof(TCachedItem).Name);
                builder.Append(" ");
                // A row matches if its start or end lies inside the interval, or if the interval's
                // start or end lies inside the row. Example: for interval 100–200 and row 50–300,
                // neither row bound is inside, but 100 lies within 50–300.
                builder.Append($"where (BeginTime >= {beginMilli} and BeginTime <= {endMilli}) or (EndTime >= {beginMilli} and EndTime <= {endMilli})");
                builder.Append($"or ({beginMilli} >= BeginTime and {beginMilli} <= EndTime) or ({endMilli} >= BeginTime and {endMilli} <= EndTime)");
                // The query is started by each attempt, so a retry runs the query again.
                var query = builder.ToString();
                // AsParallel is used without ordering, so the list need not follow the query's row
                // order.
                return (await AttemptAndRetry(() => asyncConnection.QueryAsync<TCachedItem>(query), 10).ConfigureAwait(false))
                                             .AsParallel()
                                             .Select(GetItemFromCached)
                                             .ToList();
            }
            catch (Exception e)
            {
                Logger.Error(e);
                // Returns null on any query or mapping failure.
                return default;
            }
        }
    }
}
