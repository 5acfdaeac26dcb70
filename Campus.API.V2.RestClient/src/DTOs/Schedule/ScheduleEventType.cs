namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Types of schedule event
    /// </summary>
    public enum ScheduleEventType
    {
        /// <summary>
        /// Plain sequential values, not flags, so only one kind can be given at a time.
        /// </summary>
        Unknown = 0,
        Lesson = 1,
        Test = 2,
        Homework = 3,
    }
}
