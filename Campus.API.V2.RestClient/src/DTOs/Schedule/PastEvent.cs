/*
 * Record of a finished schedule event for one student: who checked it, which schedule item it
 * belongs to, completion and submission times, and time spent. Subclasses fix EventType.
 * LessonPastEvent can also be built from lesson data through an explicit cast.
 */
using System;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public class PastEvent : BaseModel
    {

        public Guid? CheckedById
        {
            get;
            set;
        }

        public Guid StudentId
        {
            get;
            set;
        }

        public virtual Guid ScheduleId
        {
            get;
            set;
        }

        public DateTimeOffset CompletedAt
        {
            get;
            set;
        }

        public DateTimeOffset SubmittedAt
        {
            get;
            set;
        }

        public TimeSpan TimeSpent
        {
            get;
            set;
        }

        /// <summary>
        /// Get-only with no initializer, so a plain PastEvent reports the enum's default value.
        /// </summary>
        public virtual ScheduleEventType EventType
        {
            get;
        }
    }

    public class LessonPastEvent : PastEvent
    {
        public override ScheduleEventType EventType => ScheduleEventType.Lesson;
        /// <summary>
        /// Reuses the lesson Id as both Id and ScheduleId, the teacher as checker and EndTime as
        /// the completion time. StudentId, SubmittedAt and TimeSpent keep their default values.
        /// </summary>
        public static explicit operator LessonPastEvent(LessonData data)
        {
            return new LessonPastEvent()
            {
                Id = data.Id,
                Name = data.Name,
                CheckedById = data.TeacherId,
                ScheduleId = data.Id,
                CompletedAt = data.EndTime
            };
        }
    }
}
