/*
 * One subject's id and name with the grades of its applied events.
 */
using System;

namespace Campus.API.V2.RestClient.DTOs
{
    public class SubjectWithGradesResponse
    {
        public Guid SubjectId { get; set; }

        public string SubjectName { get; set; }

        public EventGradeData[] AppliedEventsGrades { get; set; }
    }
}
