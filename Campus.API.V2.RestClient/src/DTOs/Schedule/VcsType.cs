/*
 * Videoconference kind. Unknown is zero, so Other is 1 and Campus is 2.
 */
using Campus.Common.SharedHelpers.Extensions;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Videoconference type
    /// </summary>
    public enum VcsType
    {
        Unknown = 0,
        Other,
        Campus
    }
}
