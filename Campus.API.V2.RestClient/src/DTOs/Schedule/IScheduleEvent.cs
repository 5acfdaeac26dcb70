using System;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Interface for test, homework and lesson
    /// </summary>
    public interface IScheduleEvent : IClassroomEventInfo, IItemModel<Guid>
    {

        /// <summary>
        /// Group ID
        /// </summary>
        Guid GroupId { get; set; }

        /// <summary>
        /// Grade publishing details regarding to Test, Homework or Lesson
        /// </summary>
        string Details { get; set; }
        
        /// <summary>
        /// Subject model with subject details
        /// </summary>
        SubjectData Subject { get; set; }

        /// <summary>
        /// Group name with grade
        /// </summary>
        GroupData Group { get; set; }

        /// <summary>
        /// Use set grade type for grading
        /// </summary>
        GradeType GradeType { get; set; }
    }
}
