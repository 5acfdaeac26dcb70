using System;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Interface for classroom event - mutual for Homework and Test
    /// </summary>
    public interface IClassroomEventInfo
    {

        /// <summary>
        /// Identifier of teacher
        /// </summary>
        Guid TeacherId { get; set; }

        /// <summary>
        /// Identifier of subject
        /// </summary>
        Guid SubjectId { get; set; }

    }
}
