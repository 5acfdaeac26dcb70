using System;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{

    /// <summary>
    /// Types of common schedule events 
    /// </summary>
    [Flags]
    public enum CommonScheduleEventType
    {
        /// <summary>
        /// A flags set, so Lesson | Test = 3 selects both kinds at once.
        /// </summary>
        Undefined = 0,
        Lesson = 1,
        Test = 2,
        Homework = 4,
    }
}
