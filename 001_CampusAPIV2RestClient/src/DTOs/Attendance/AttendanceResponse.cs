using System;
using System.Text.Json.Serialization;

using Campus.API.V2.RestClient.DTOs.Attendances;
using Campus.API.V2.RestClient.Custom;

namespace Campus.API.V2.RestClient.DTOs.Attendance
{
    public class AttendanceResponse
    {
        /// <summary>
        /// Get-only properties with no constructor, so deserialization leaves every field at its
        /// default value.
        /// </summary>
        public Guid Id { get; }

        public bool WasPresent { get; }

        public long? JoinedAt { get; }

        public string? ParentComment { get; }

        public AttendanceAbsenceStatus Excused { get; }

        public Guid EntityId { get; }

        public StudentAttendance Student { get; }
    }
}
