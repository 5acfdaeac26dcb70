/*
 * Describes one grade given for a scheduled event, with its subject, teacher, event and time
 * range. It reuses GradeData's Id and Comment but reads them from the JSON fields "gradeId" and
 * "gradeComment", and the grade id doubles as the item Key.
 */
using System;
using System.Text.Json.Serialization;

using Campus.API.V2.RestClient.DTOs.Schedule;

namespace Campus.API.V2.RestClient.DTOs
{
    public class EventGradeData: GradeData, IItemModel<Guid>
    {
        [JsonPropertyName("gradeId")]
        public override Guid Id { get; set; }

        [JsonPropertyName("gradeComment")]
        public override string Comment { get; set; }

        public Guid Key => Id;

        public string SubjectName { get; set; }

        public ScheduleEventType EventType { get; set; }

        public int EventSubType { get; set; }

        public Guid? TeacherId { get; set; }

        public string TeacherName { get; set; }

        public string EventName { get; set; }

        public DateTimeOffset BeginTime { get; set; }

        public DateTimeOffset EndTime { get; set; }

        public Guid AppliedEventId { get; set; }

        public Guid EventId { get; set; }

        /// <summary>
        /// JsonIgnore keeps the serializer from reading this, because any EventType other than
        /// Test, Homework or Lesson throws; the subtype integer goes to ScheduleType.From with the
        /// enum that matches the event kind.
        /// </summary>
        [JsonIgnore]
        public ScheduleType ScheduleType => EventType switch
                                            {
                                                ScheduleEventType.Test => ScheduleType.From<TestType>(EventSubType),
                                                ScheduleEventType.Homework => ScheduleType.From<HomeworkType>(EventSubType),
                                                ScheduleEventType.Lesson => ScheduleType.From<LessonType>(EventSubType),
                                                _ => throw new ArgumentOutOfRangeException()
                                            };
    }
}
