/*
 * Request body that filters schedule events by lesson, homework and test subtypes, by teachers and
 * by subjects, together with a numeric Date, a Forward direction flag and a Limit count.
 */
using System;

using Campus.API.V2.RestClient.DTOs.Schedule;

namespace Campus.API.V2.RestClient.DTOs
{
    public class SubtypeFilter
    {
        public int[] SubTypes { get; set; }
    }

    public class ScheduleIntervalBoundaryRequest
    {
        public SubtypeFilter LessonFilter { get; set; }

        public SubtypeFilter HomeworkFilter { get; set; }

        public SubtypeFilter TestFilter { get; set; }

        public Guid[] Teachers { get; set; }

        public Guid[] Subjects { get; set; }

        public long Date { get; set; }

        public bool Forward { get; set; }

        public int Limit { get; set; }
    }
}
