/*
 * Attendance record linking a student to an entity, with a presence flag, an optional join value,
 * a parent comment and an absence status. Every member is a plain settable property for JSON
 * binding.
 */
using Campus.API.V2.RestClient.DTOs.Attendances;
using System;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public class BasicAttendanceResponse
    {
        public Guid Id
        {
            get;
            set;
        }
        public bool WasPresent
        {
            get;
            set;
        }
        /// <summary>
        /// Null when no join value was sent; the type sets no unit for it.
        /// </summary>
        public long? JoinedAt
        {
            get;
            set;
        }
        public string? ParentComment
        {
            get;
            set;
        }
        public AttendanceAbsenceStatus Excused
        {
            get;
            set;
        }
        public Guid EntityId
        {
            get;
            set;
        }
        public Guid StudentId
        {
            get;
            set;
        }
    }
}
