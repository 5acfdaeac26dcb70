/*
 * Describes a course entry: its Guid id, an integer type code, start and end times, and the
 * subject and timeframe it belongs to.
 */
using System;
using Campus.API.V2.RestClient.Helpers;

namespace Campus.API.V2.RestClient.DTOs
{
    public class Course
    {
        public Guid Id { get; set; }

        public int Type { get; set; }

        public DateTimeOffset StartTime { get; set; }

        public DateTimeOffset EndTime { get; set; }

        public Guid SubjectId { get; set; }

        public Guid TimeframeId { get; set; }
    }
}
