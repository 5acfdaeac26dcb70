namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Test status
    /// </summary>
    public enum TestCheckStatus
    {
        /// <summary>
        /// Submitted test is pending
        /// </summary>
        Pending = 0,
        /// <summary>
        /// Test is automatically checked
        /// </summary>
        AutoChecked = 1,
        /// <summary>
        /// Test is checked by teacher
        /// </summary>
        CheckedByTeacher,

        /// <summary>
        /// The numbering is implicit: CheckedByTeacher is 2, Invalid is 3 and Redo is 4. Inserting
        /// a member would shift Redo's value.
        /// </summary>
        Invalid,

        /// <summary>
        /// Test is marked for redo
        /// </summary>
        Redo
    }
}
