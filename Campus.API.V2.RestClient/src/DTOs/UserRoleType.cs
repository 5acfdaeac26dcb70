using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;

namespace Campus.API.V2.RestClient.DTOs
{
    /// <summary>
    /// User role type
    /// </summary>
    public enum UserRoleType
    {
        /// <summary>
        /// The numbering is implicit, from Unknown 0 to SuperAdmin 5. GetRoleToken sends it as a
        /// number ("d" format), so inserting a member shifts what the server receives.
        /// </summary>
        Unknown,
        Teacher,
        Student,
        Parent,
        Admin,
        SuperAdmin,
        /// <summary>
        /// Applied locally only; no role token is requested for it.
        /// </summary>
        Incognito
    }
}
