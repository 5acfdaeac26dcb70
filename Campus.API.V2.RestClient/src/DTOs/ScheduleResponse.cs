/*
 * Schedule data split into lesson, test and homework arrays, with the ids of deleted entries
 * alongside.
 */
using System;

using Campus.API.V2.RestClient.DTOs.Schedule;

namespace Campus.API.V2.RestClient.DTOs
{
    public class ScheduleResponse
    {
        public LessonData[] Lessons { get; set; }

        public TestData[] Tests { get; set; }

        public HomeworkData[] Homeworks { get; set; }

        public Guid[] DeletedEntries { get; set; }
    }
}
