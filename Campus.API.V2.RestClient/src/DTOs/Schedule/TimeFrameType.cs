namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// TimeFrame Type
    /// </summary>
    public enum TimeFrameType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown,

        /// <summary>
        /// Year
        /// </summary>
        Year,

        /// <summary>
        /// Half Year / Semester
        /// </summary>
        HalfYearSemester,

        /// <summary>
        /// Trimester
        /// </summary>
        Trimester,

        /// <summary>
        /// Quarter
        /// </summary>
        Quarter,

        /// <summary>
        /// Custom name
        /// </summary>
        Custom
    }
}
