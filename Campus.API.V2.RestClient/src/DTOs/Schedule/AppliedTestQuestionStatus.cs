namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Applied Test Question statuses enumeration
    /// </summary>
    public enum AppliedTestQuestionStatus
    {
        /// <summary>
        /// Pending question state
        /// </summary>
        Pending  = 0,

        /// <summary>
        /// Validation not passed automatically
        /// </summary>
        AutoCheckNotValid = 4,

        /// <summary>
        /// Validation not passed by teacher
        /// </summary>
        NotValidByTeacher = 5,

        /// <summary>
        /// Validation passed automatically
        /// </summary>
        AutoCheckValid = 6,

        /// <summary>
        /// Validation passed by teacher
        /// </summary>
        ValidByTeacher = 7,
    }
}
