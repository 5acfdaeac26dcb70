/*
 * Past-event record for homework: ScheduleId is read from the homeworkId field, CheckStatus from
 * status, and EventType is fixed to Homework.
 */
using Campus.API.V2.RestClient.Custom;
using System;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public class HomeworkPastEvent : PastEvent
    {
        [JsonPropertyName("homeworkId")]
        public override Guid ScheduleId
        {
            get;
            set;
        }

        [JsonPropertyName("status")]
        public AppliedHomeworkStatus CheckStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Set once by the initializer; it has no setter, so deserialization leaves it unchanged.
        /// </summary>
        public override ScheduleEventType EventType { get; } = ScheduleEventType.Homework;
    }
}
