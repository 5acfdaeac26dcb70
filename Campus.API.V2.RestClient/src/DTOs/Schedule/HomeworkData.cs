/*
 * Homework as a schedule event that starts at StartTime and ends at Deadline. Every timing member
 * the base class asks for is derived from those two values. Wire names such as title and
 * createdByTeacherId map onto the overridden Name and TeacherId. The homework can point to a
 * lesson and to a parent homework, and its teacher comment and attachments are exposed together as
 * one comment-attachment object.
 */
using Campus.API.V2.RestClient.Custom;
using System;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public class HomeworkData : ScheduleEventData, IScheduleEventInterval, ILessonRelated, ICommentAttachmentModel
    {
        [JsonIgnore]
        public override DateTimeOffset ScheduledAt => StartTime;
        [JsonIgnore]
        public override DateTimeOffset EndTime => Deadline;
        /// <summary>
        /// Deadline minus StartTime. For example, a 09:00 start with a 09:00 deadline the next day
        /// gives 24 hours, and a deadline before the start gives a negative span.
        /// </summary>
        [JsonIgnore]
        public override TimeSpan? Duration => EndTime.Subtract(ScheduledAt);
        [JsonIgnore]
        public override TimeSpan? ParticipateInterval => Duration;

        /// <summary>
        /// The converter is typed with HomeworkType, pairing this event with the homework subtype
        /// family of ScheduleType.
        /// </summary>
        [JsonPropertyName("type")]
        [JsonConverter(typeof(ScheduleTypeConverter<HomeworkType>))]
        public override ScheduleType Type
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

        [JsonPropertyName("deadline")]
        public DateTimeOffset Deadline
        {
            get;
            set;
        }
        [JsonPropertyName("title")]
        public override string? Name
        {
            get;
            set;
        }

        [JsonPropertyName("createdByTeacherId")]
        public override Guid TeacherId
        {
            get;
            set;
        }

        public Guid? ParentHomeworkId
        {
            get;
            set;
        }

        [JsonPropertyName("teacherComment")]
        public string? TeacherComment
        {
            get;
            set;
        }
        public ExtendedFileInfo[]? Attachments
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

        public Guid? LessonId
        {
            get;
            set;
        }
        public LessonData? Lesson
        {
            get;
            set;
        }

        /// <summary>
        /// Null when the homework has neither attachments nor a teacher comment.
        /// </summary>
        [JsonIgnore]
        public ICommentAttachmentInfo? HomeworkCommentAttachments => this.SelectFrom(m => m.Attachments, m => m.TeacherComment);
    }
}
