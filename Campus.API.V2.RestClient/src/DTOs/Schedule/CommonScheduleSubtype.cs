using System;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Subtypes of common schedule events
    /// </summary>
    [Flags]
    public enum CommonScheduleSubtype
    {
        /// <summary>
        /// Undefined subtype
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Online subtype
        /// </summary>
        Online = 1 << 4,
        /// <summary>
        /// Offline subtype
        /// </summary>
        Offline = 1 << 5,
        /// <summary>
        /// Live test subtype
        /// </summary>
        Live = 1 << 8,
        /// <summary>
        /// Mock test subtype
        /// </summary>
        Mock = 1 << 9,
        /// <summary>
        /// Submittable offline subtype
        /// </summary>
        Submittable = 1 << 10,
        /// <summary>
        /// Homeworklike online subtype
        /// </summary>
        Homeworklike = 1 << 11,
        /// <summary>
        /// Extra homework subtype
        /// </summary>
        Extra = 1 << 12,
    }
}
