/*
 * A student's completed test, adding answered questions, a teacher comment, attachments and a
 * grade to the past-test record. Mock builds a fresh sample instance on every read.
 */
using Campus.API.V2.RestClient.DTOs.Schedule;
using System;
using System.Linq;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
public class AppliedTest : TestPastEvent
    {
        public AppliedTestQuestion[]? AppliedTestQuestions
        {
            get;
            set;
        }

        /// <summary>
        /// The wire field teacherComment binds to a comment-attachment object here, not a plain
        /// string.
        /// </summary>
        [JsonPropertyName("teacherComment")]
        public CommentAttachmentsInfo? TeacherComment
        {
            get;
            set;
        }
        public ExtendedFileInfo[]? Attachments
        {
            get;
            set;
        }
        public GradeData? Grade
        {
            get;
            set;
        }

        /// <summary>
        /// Each read creates a new instance with a new Guid used as both Id and Name (as text),
        /// plus five questions from AppliedTestQuestion.Random of text type with multiple-select
        /// answers.
        /// </summary>
        public static AppliedTest Mock
        {
            get
            {
                var id = Guid.NewGuid();
                return new AppliedTest
                {
                    Id = id,
                    Name = id.ToString(),
                    AppliedTestQuestions = Enumerable.Range(0, 5)
                        .Select(_ => AppliedTestQuestion.Random(TestQuestionType.Text, TestAnswerType.MultipleSelect))
                        .ToArray()
                };
            }
        }
    }
}
