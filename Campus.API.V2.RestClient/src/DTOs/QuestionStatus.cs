namespace Campus.API.V2.RestClient.DTOs
{
    /// <summary>
    /// Question status
    /// </summary>
    public enum QuestionStatus
    {
        /// <summary>
        /// Not identified in database
        /// </summary>
        Unknown = -1, //The default type for the question table was "-1"
        /// <summary>
        /// These values 0 to 7 are fixed. AppliedTestQuestionStatus reuses 4 to 7 with the same
        /// meanings, so renumbering would break that match.
        /// </summary>
        Intact = 0,
        Visited = 1,
        Active = 2,
        Answered = 3,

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
