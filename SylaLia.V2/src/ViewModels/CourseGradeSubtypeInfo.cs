/*
 * Turns one event-type grade into display data: the type plus a whole-percent text such as "92%",
 * which stays null when no grade is set.
 */
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;

namespace SylaLia.V2.ViewModels
{
    public class CourseGradeSubtypeInfo
    {
        public CourseGradeSubtypeInfo(EventTypeGrade item)
        {
            ScheduleEventType = item.Type;
            if (item.Grade.HasValue)
                Grade = $"{item.Grade.Value:F0}%";
        }

        public ScheduleEventType ScheduleEventType { get; }

        public string Grade { get; }
    }
}
