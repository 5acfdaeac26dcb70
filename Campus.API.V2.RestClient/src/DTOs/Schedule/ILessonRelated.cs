using System;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Get access to lesson contained in schedule items interface
    /// </summary>
    public interface ILessonRelated
    {
        /// <summary>
        /// Null when the item is not tied to a lesson.
        /// </summary>
        Guid? LessonId { get; set; }

        LessonData Lesson { get; set; }
    }
}
