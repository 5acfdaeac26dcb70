/*
 * Pairs a grade with lesson data, exposed as a PastEvent through an explicit LessonPastEvent
 * conversion.
 */
using Campus.API.V2.RestClient.DTOs.Schedule;

namespace Campus.API.V2.RestClient.DTOs
{
    public class GradeAndLesson: GradeAndPastEvent
    {
        public LessonData Lesson { get; set; }

        public override PastEvent PastEvent => (LessonPastEvent)Lesson;
    }
}
