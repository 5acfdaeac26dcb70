/*
 * Caches schedule events keyed by Guid in a time-aware database cache, storing each event as UTF-8
 * JSON bytes alongside its event type and its begin and end times.
 */
using System;
using System.Text;
using System.Text.Json;
using Campus.API.V2.RestClient.DTOs.Schedule;

namespace SylaLia.V2.Services.ItemsCache
{
    public class ScheduleCacheHandler : TemporalDbCacheHandler<Guid, ScheduleEventData, ScheduleCacheItem>
    {
        public ScheduleCacheHandler(JsonSerializerOptions serializerOptions) : base(serializerOptions)
        {
        }

        /// <summary>
        /// The stored ScheduleType selects the concrete class to deserialize into, so lesson, test
        /// and homework fields are restored; an unknown type throws ArgumentOutOfRangeException.
        /// </summary>
        protected override ScheduleEventData GetItemFromCachedUnsafe(ScheduleCacheItem cachedItem)
        {
            var json = Encoding.UTF8.GetString(cachedItem.Data);

            ScheduleEventData item = cachedItem.ScheduleType switch
            {
                ScheduleEventType.Lesson => JsonSerializer.Deserialize<LessonData>(json, SerializerOptions),
                ScheduleEventType.Test => JsonSerializer.Deserialize<TestData>(json, SerializerOptions),
                ScheduleEventType.Homework => JsonSerializer.Deserialize<HomeworkData>(json, SerializerOptions),
                _ => throw new ArgumentOutOfRangeException($"{nameof(ScheduleCacheItem)}, {nameof(ScheduleCacheItem.ScheduleType)} is unknown")
            };
            return item;
        }

        protected override ScheduleCacheItem CreateCachedItemUnsafe(ScheduleEventData item)
        {
            // Serializing with the runtime type writes the subclass's own properties, which
            // serializing as ScheduleEventData would drop.
            var json = JsonSerializer.Serialize(item, item.GetType(), SerializerOptions);
            var bytes = Encoding.UTF8.GetBytes(json);
            // Times are stored as Unix milliseconds, so one second after the epoch becomes 1000.
            return new ScheduleCacheItem
            {
                Key = item.Key,
                Data = bytes,
                ScheduleType = item.Type.ScheduleEventType,
                BeginTime = item.ScheduledAt.ToUnixTimeMilliseconds(),
                EndTime = item.EndTime.ToUnixTimeMilliseconds()
            };
        }
    }
}
