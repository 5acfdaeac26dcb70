using System;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// A past event for a test. EventType is fixed to Test, ScheduleId is read from "testId", and
    /// the entry adds tracker and check statuses.
    /// </summary>
    public class TestPastEvent : PastEvent
    {
        public override ScheduleEventType EventType => ScheduleEventType.Test;

        [JsonPropertyName("testId")]
        public override Guid ScheduleId { get; set; }

        [JsonPropertyName("testTrackerCheckStatus")]
        public TestTrackerStatus TrackerStatus { get; set; }

        [JsonPropertyName("testCheckStatus")]
        public TestCheckStatus CheckStatus { get; set; }
    }
}
