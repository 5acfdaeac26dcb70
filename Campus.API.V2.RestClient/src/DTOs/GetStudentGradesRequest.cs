/*
 * Request filter for student grades: which students and subjects, plus an optional start and end
 * of the period.
 */
using System;
using System.Collections.Generic;

namespace Campus.API.V2.RestClient.DTOs
{
    public class GetStudentGradesRequest
    {
        public IList<Guid> StudentIds { get; set; }

        public IList<Guid> SubjectIds { get; set; }

        public DateTimeOffset? StartPeriod { get; set; }

        public DateTimeOffset? EndPeriod { get; set; }
    }
}
