using Campus.Common.SharedHelpers.Extensions;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Lesson state
    /// </summary>
    public enum LessonState
    {
        /// <summary>
        /// State when lesson doesn't start yet
        /// </summary>
        Upcoming = 0,
        /// <summary>
        /// State when lesson is started 
        /// </summary>
        Started = 1,
        /// <summary>
        /// State when lesson is over
        /// </summary>
        Finished = 2,
    }
}
