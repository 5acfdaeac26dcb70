/*
 * A student's submission of a homework, extending the homework past-event record with the
 * submitter, the student comment, teacher feedback, attachments and grades. JSON-ignored helpers
 * merge the two grade shapes and wrap the student's own submission as comment-attachment info.
 */
using Campus.API.V2.RestClient.Custom;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public class AppliedHomework : HomeworkPastEvent, ICommentAttachmentModel
    {
        public Guid SubmittedById
        {
            get;
            set;
        }

        public string? StudentComment
        {
            get;
            set;
        }

        [JsonPropertyName("teacherComment")]
        public CommentAttachmentsInfo? TeacherCommentAttachments
        {
            get;
            set;
        }

        [JsonPropertyName("attachments")]
        public ExtendedFileInfo[]? SubmittedAttachments
        {
            get;
            set;
        }

        [JsonPropertyName("grade")]
        public GradeData? Grade
        {
            get;
            set;
        }

        [JsonPropertyName("grades")]
        public GradeData[]? Grades
        {
            get;
            set;
        }


        /// <summary>
        /// Grades wins whenever it is non-null, even when empty. Only when it is null is Grade
        /// used, wrapped in a one-element array, or else an empty array results. Example: Grades
        /// null and Grade set gives one item, while Grades empty and Grade set gives none.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<GradeData> TempGrades => Grades ?? (Grade == null ? Array.Empty<GradeData>() : new GradeData[] { Grade });


        [JsonIgnore]
        public ICommentAttachmentInfo? SubmittedCommentAttachments => this.SelectFrom(m => m.SubmittedAttachments, m => m.StudentComment);
    }
}
