/*
 * Lesson data extended with the attendance records returned alongside it; Attendances starts null.
 */
using Campus.API.V2.RestClient.DTOs.Attendance;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public class LessonWithAttendanceResponse : LessonData
    {
        public AttendanceResponse[] Attendances
        {
            get;
            set;
        } = null!;
    }
}
