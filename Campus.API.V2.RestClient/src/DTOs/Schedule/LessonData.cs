/*
 * Lesson as a schedule event. The start time and optional duration come from the wire, and the end
 * time, duration and participation interval are derived from them. VcsType, the link, the location
 * and the extra flag describe how the lesson is held, and the lesson itself carries a comment and
 * attachments.
 */
using Campus.API.V2.RestClient.Custom;
using System;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public class LessonData : ScheduleEventData, IScheduleEventInterval, ICommentAttachmentInfo
    {
        [JsonIgnore]
        public override DateTimeOffset ScheduledAt => StartTime;
        /// <summary>
        /// A missing duration counts as zero, so EndTime equals StartTime. With a duration, 10:00
        /// plus 45 minutes gives 10:45.
        /// </summary>
        [JsonIgnore]
        public override DateTimeOffset EndTime => ScheduledAt + Duration.GetValueOrDefault();
        [JsonIgnore]
        public override TimeSpan? Duration => LessonDuration;
        [JsonIgnore]
        public override TimeSpan? ParticipateInterval => LessonDuration;

        /// <summary>
        /// Typed with LessonType, so this event pairs with the lesson subtype family of
        /// ScheduleType.
        /// </summary>
        [JsonPropertyName("type")]
        [JsonConverter(typeof(ScheduleTypeConverter<LessonType>))]
        public override ScheduleType Type
        {
            get;
            set;
        }
        public VcsType VcsType
        {
            get;
            set;
        }

        [JsonPropertyName("startTime")]
        public DateTimeOffset StartTime
        {
            get;
            set;
        }

        [JsonPropertyName("duration")]
        public TimeSpan? LessonDuration { get; set; }
        public bool IsExtra
        {
            get;
            set;
        }

        [JsonPropertyName("teacherId")]
        public override Guid TeacherId
        {
            get;
            set;
        }

        [JsonPropertyName("link")]
        public string? Link
        {
            get;
            set;
        }

        [JsonPropertyName("location")]
        public override string? Location
        {
            get;
            set;
        }
        /// <summary>
        /// Initialized to null! only to satisfy nullable checks; it stays null until assigned, and
        /// Attachments behaves the same way.
        /// </summary>
        public string Comment
        {
            get;
            set;
        } = null!;
        public ExtendedFileInfo[] Attachments
        {
            get;
            set;
        } = null!;
    }
}
