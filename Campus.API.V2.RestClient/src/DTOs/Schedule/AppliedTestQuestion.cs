/*
 * Data for one question within an applied test: points, status, question text and formulas, answer
 * options, a teacher comment and submitted attachments. The teacher comment and attachments use
 * fixed JSON names. Random builds a sample instance from TestQuestion.Random.
 */
using System;
using System.Linq;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public class AppliedTestQuestion : BaseModel
    {
        public int Points { get; set; }

        public QuestionStatus Status { get; set; }

        public Guid AppliedTestId { get; set; }

        public TestQuestion? Question { get; set; }

        public string? Text { get; set; }

        public string[]? Formulas { get; set; }

        public TestAnswerItem[]? AppliedTestAnswerOptions { get; set; }

        [JsonPropertyName("teacherComment")]
        public CommentAttachmentsInfo? TeacherComment { get; set; }

        /// <summary>
        /// Read from the JSON name "attachments". It has no default, so it stays null when the
        /// field is missing.
        /// </summary>
        [JsonPropertyName("attachments")]
        public ExtendedFileInfo[] SubmittedAttachments { get; set; } = null!;

        public static AppliedTestQuestion Random(TestQuestionType questionType = TestQuestionType.Text, TestAnswerType answerType = TestAnswerType.SingleSelect)
        {
            var id = Guid.NewGuid();

            var question = TestQuestion.Random(questionType, answerType);

            // Id, AppliedTestId, Name and Text all come from one new Guid. The answer options are
            // the same array as the question's TestAnswerOptions, not a copy. Five JPG mock
            // attachments are added.
            return new AppliedTestQuestion
                   {
                       Id                        = id,
                       AppliedTestId             = id,
                       Question                  = question,
                       Name                      = id.ToString(),
                       Text                      = id.ToString(),
                       Points                    = 0,
                       Formulas                  = Array.Empty<string>(),
                       AppliedTestAnswerOptions  = question.TestAnswerOptions,
                       SubmittedAttachments      = Enumerable.Range(0, 5).Select(_ => ExtendedFileInfo.Mock(FileType.Jpg)).ToArray(),
                   };
        }
    }
}
