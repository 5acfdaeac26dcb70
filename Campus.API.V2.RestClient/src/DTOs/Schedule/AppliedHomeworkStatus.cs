namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Homework application statuses
    /// </summary>
    public enum AppliedHomeworkStatus
    {
        /// <summary>
        /// Unknown status
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Homework was submitted by student
        /// </summary>
        Submitted = 1,

        /// <summary>
        /// Submitted homework is checked by teacher
        /// </summary>
        CheckedByTeacher = 2,

        /// <summary>
        /// Teacher requested homework redo
        /// </summary>
        MustReDo = 3,

        /// <summary>
        /// Teacher discarded student homework. This State set for all participants if Homework deleted.
        /// </summary>
        Discarded = 4,

        /// <summary>
        /// Homework submission was cancelled
        /// </summary>
        Cancelled = 5
    }
}
