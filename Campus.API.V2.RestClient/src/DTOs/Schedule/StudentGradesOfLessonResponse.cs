/*
 * One student's result for a lesson: identity and group, grades and an attendance flag, plus the
 * teacher's comment and attachments. Grades has no initializer and stays null until set.
 */
using System;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public class StudentGradesOfLessonResponse : ICommentAttachmentInfo
    {
        public Guid StudentId
        {
            get;
            set;
        }
        public string? FirstName
        {
            get;
            set;
        }
        public string? LastName
        {
            get;
            set;
        }
        public Guid GroupId
        {
            get;
            set;
        }
        public string? GroupName
        {
            get;
            set;
        }
        public GradeData[] Grades
        {
            get;
            set;
        }
        public bool Attendance
        {
            get;
            set;
        }
        /// <summary>
        /// The wire field teacherComment fills Comment.
        /// </summary>
        [JsonPropertyName("teacherComment")]
        public string? Comment
        {
            get;
            set;
        }
        public ExtendedFileInfo[]? Attachments
        {
            get;
            set;
        }
    }
}
