namespace Campus.API.V2.RestClient.DTOs.Attendances
{
    /// <summary>
    /// Attendance student absence status
    /// </summary>
    public enum AttendanceAbsenceStatus
    {
        /// <summary>
        /// Unknown mark 
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Pending teacher excuse decision
        /// </summary>
        PendingTeacherDecision = 1,

        /// <summary>
        /// Absence is excused
        /// </summary>
        WasExcused = 2,

        /// <summary>
        /// Absence was not excused
        /// </summary>
        WasNotExcused = 3
    }
}
