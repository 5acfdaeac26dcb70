/*
 * Plain data holder linking an id and user id to an organization, with a removal flag.
 */
using System;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs.Attendance
{
    public class StudentAttendance
    {
        public bool IsRemoved { get; set; }

        public Guid Id { get; set; }

        public Organization Organization { get; set; }

        public Guid UserId { get; set; }
    }
}
