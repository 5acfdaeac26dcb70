using System.Linq;
using Campus.Common.SharedHelpers.Extensions;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// TestPlan type
    /// </summary>
    public enum TestType
    {
        /// <summary>
        /// Unknown type
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Online test - can be submitted only in bounds of time limits and on schedule/real time
        /// </summary>
        Online = 1,

        /// <summary>
        /// Offline test - can be submitted any time regardless of schedule
        /// </summary>
        Offline = 2,

        /// <summary>
        /// Live test - online test, but can be submitted immediately 
        /// </summary>
        LiveTest = 3,

        /// <summary>
        /// Mock test - online test, but can be from other groups. If SubjectId is not set, test contains questions of any subject/s.
        /// </summary>
        Mock = 6,

        /// <summary>
        /// Type of test that can be submitted only on real time but all subject/s is okay
        /// </summary>
        OfflineSubmittable = 7,

        /// <summary>
        /// Online test without time limit (indefinite). TimeLimit = null
        /// </summary>
        OnlineHomeworklike = 8
    }
}
