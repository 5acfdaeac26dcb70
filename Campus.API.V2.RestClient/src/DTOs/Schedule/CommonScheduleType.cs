using Campus.API.V2.RestClient.DTOs.Schedule;
using System;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Types of schedule events with subtypes 
    /// </summary>
    [Flags]
    public enum CommonScheduleType
    {
        /// <summary>
        /// Undefined type
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Common event type 
        /// </summary>
        Lesson = 1 << 0,

        /// <summary>
        /// Common event type 
        /// </summary>
        Test = 1 << 1,

        /// <summary>
        /// Common event type 
        /// </summary>
        Homework = 1 << 2,

        /// <summary>
        /// Common online subtype
        /// </summary>
        Online = 1 << 4,
        /// <summary>
        /// Common offline subtype
        /// </summary>
        Offline = 1 << 5,
        /// <summary>
        /// Common subtype kept off the home screen
        /// </summary>
        HsOut = 1 << 6,
        /// <summary>
        /// Common drop-in subtype, kept out of the tests widget
        /// </summary>
        DropIn = 1 << 7,
        /// <summary>
        /// Common live test subtype
        /// </summary>
        Live = 1 << 8,
        /// <summary>
        /// Common mock test subtype
        /// </summary>
        Mock = 1 << 9,
        /// <summary>
        /// Common submittable offline type (submit after test is over)
        /// </summary>
        Submittable = 1 << 10,
        /// <summary>
        /// Common online homeworklike subtype (like homework but for test - time is NO to wait)
        /// </summary>
        Homeworklike = 1 << 11,
        /// <summary>
        /// Common extra (date out of regular schedule range) homework subtype
        /// </summary>
        Extra = 1 << 12,
        /// <summary>
        /// Common meal subtype
        /// </summary>
        Meal = 1 << 13,
    }
}
