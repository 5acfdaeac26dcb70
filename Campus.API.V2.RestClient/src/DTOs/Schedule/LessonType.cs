namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Type of lesson - online, offline or unknown(default)
    /// </summary>
    public enum LessonType
    {
        /// <summary>
        /// Unknown is 0, the default for an unset value.
        /// </summary>
        Unknown = 0,
        Online = 1,
        Offline = 2
    }
}
