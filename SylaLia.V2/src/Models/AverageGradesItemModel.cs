/*
 * Item model for one course's average grade, keyed by CourseId and built from an AverageGradesInfo
 * DTO through an explicit cast.
 */
using System;
using System.Text.Json.Serialization;
using Campus.API.V2.RestClient.DTOs;

namespace SylaLia.V2.Models
{
    public class AverageGradesItemModel : IItemModel<Guid>
    {
        public Guid CourseId { get; set; }

        public int Semester { get; set; }

        public string Name { get; set; }

        public string Comment { get; set; }

        public double AverageGrade { get; set; }

        public EventTypeGrade[] Grades { get; set; }

        [JsonIgnore]
        public Guid Key => CourseId;

        /// <summary>
        /// Semester is fixed at 0 and Comment is left null, while Grades takes the same array
        /// reference as info.EventAverages rather than a copy.
        /// </summary>
        public static explicit operator AverageGradesItemModel(AverageGradesInfo info)
        {
            return new AverageGradesItemModel
            {
                CourseId = info.Id,
                Semester = 0,
                Name = info.Name,
                AverageGrade = info.Grade,
                Grades = info.EventAverages
            };
        }
    }
}
