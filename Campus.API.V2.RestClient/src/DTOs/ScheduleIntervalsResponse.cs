/*
 * Schedule intervals grouped into lessons, tests and homeworks. IsAllEmpty is true only when
 * IsNullOrEmpty holds for all three arrays, and the && chain stops at the first array that fails
 * it.
 */
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;

namespace Campus.API.V2.RestClient.DTOs
{
    public class ScheduleIntervalsResponse
    {
        public ScheduleIntervalInfo[] Lessons { get; set; }

        public ScheduleIntervalInfo[] Tests { get; set; }

        public ScheduleIntervalInfo[] Homeworks { get; set; }

        public bool IsAllEmpty
        {
            get => Lessons.IsNullOrEmpty() && Tests.IsNullOrEmpty() && Homeworks.IsNullOrEmpty();
        }
    }
}
