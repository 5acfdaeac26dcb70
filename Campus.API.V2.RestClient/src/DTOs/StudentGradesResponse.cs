/*
 * Grades returned for one student, grouped into per-subject entries.
 */
using System;

namespace Campus.API.V2.RestClient.DTOs
{
    public class StudentGradesResponse
    {
        public Guid StudentId { get; set; }

        public SubjectWithGradesResponse[] SubjectGrades { get; set; }
    }
}
