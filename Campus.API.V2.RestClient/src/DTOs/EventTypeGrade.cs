/*
 * Pairs one schedule event type with its nullable average grade, read from the JSON "avg" field.
 */
using System.Text.Json.Serialization;

using Campus.API.V2.RestClient.DTOs.Schedule;

namespace Campus.API.V2.RestClient.DTOs
{
    public class EventTypeGrade
    {
        [JsonPropertyName("avg")]
        public double? Grade { get; set; }

        [JsonPropertyName("eventType")]
        public ScheduleEventType Type { get; set; }
    }
}
