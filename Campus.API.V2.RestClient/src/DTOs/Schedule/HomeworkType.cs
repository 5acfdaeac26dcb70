using System.Security.Principal;
using Campus.Common.SharedHelpers.Extensions;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Enumeration of homework types
    /// </summary>
    public enum HomeworkType
    {
        /// <summary>
        /// Unknown type
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Online homework
        /// </summary>
        Online = 1,
        /// <summary>
        /// Homework with offline attachments
        /// </summary>
        Offline = 2,
        /// <summary>
        /// Homework with date out of schedule
        /// </summary>
        ExtraOnline = 4,
        /// <summary>
        /// Extra type of homework with date out of schedule range
        /// </summary>
        ExtraOffline = 5
    }
}
