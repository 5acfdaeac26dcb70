/*
 * Holds one attendance record read from the API: whether the student was present, an optional
 * joined-at number, an optional parent comment, the absence status, the entity id and the student.
 */
using System;
using System.Text.Json.Serialization;

using Campus.API.V2.RestClient.DTOs.Attendances;
using Campus.API.V2.RestClient.Custom;

namespace Campus.API.V2.RestClient.DTOs.Attendance
{
    public class AttendanceResponse
    {
        /// <summary>
        /// Settable properties, so deserialization can populate every field from the response.
        /// </summary>
        public Guid Id { get; set; }

        public bool WasPresent { get; set; }

        public long? JoinedAt { get; set; }

        public string? ParentComment { get; set; }

        public AttendanceAbsenceStatus Excused { get; set; }

        public Guid EntityId { get; set; }

        public StudentAttendance Student { get; set; }
    }
}
