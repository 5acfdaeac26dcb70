/*
 * Describes one test question: its question and answer types, points, formulas, answer options,
 * teacher comment and attachments. Random builds a filled sample question from one fresh id, and
 * an explicit cast takes an AppliedTestQuestion's Question.
 */
using System;
using System.Linq;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public class TestQuestion : BaseModel, ICommentAttachmentInfo
    {
        public TestQuestionType QuestionType { get; set; }

        public TestAnswerType AnswerType { get; set; }

        public string? Description { get; set; }

        public int MaxPoints { get; set; }

        public string[]? Formulas { get; set; }

        public bool AllAnswersRequired { get; set; }

        public TestAnswerItem[]? TestAnswerOptions { get; set; }

        /// <summary>
        /// The JSON name teacherComment overrides the property name, so the payload's
        /// teacherComment fills Comment.
        /// </summary>
        [JsonPropertyName("teacherComment")]
        public string? Comment { get; set; }

        public ExtendedFileInfo[]? Attachments { get; set; }

        /// <summary>
        /// MaxPoints is 0, and every answer option points back to this question's id.
        /// </summary>
        public static TestQuestion Random(TestQuestionType questionType = TestQuestionType.Text, TestAnswerType answerType = TestAnswerType.SingleSelect)
        {
            // The one id is reused as the question's Id and as the text of both Name and
            // Description.
            var id = Guid.NewGuid();

            // Exactly five answer options and five JPG attachments are built. The Range index is
            // ignored and only sets the count.
            return new()
                   {
                       Id                  = id,
                       QuestionType        = questionType,
                       AnswerType          = answerType,
                       Name                = id.ToString(),
                       Description         = id.ToString(),
                       MaxPoints           = 0,
                       Formulas            = Array.Empty<string>(),
                       AllAnswersRequired  = false,
                       TestAnswerOptions   = Enumerable.Range(0, 5).Select(_ => TestAnswerItem.Random(id, questionType, answerType)).ToArray(),
                       Attachments         = Enumerable.Range(0, 5).Select(_ => ExtendedFileInfo.Mock(FileType.Jpg)).ToArray(),
                   };
        }

        /// <summary>
        /// A null Question gives a null TestQuestion.
        /// </summary>
        public static explicit operator TestQuestion(AppliedTestQuestion appliedTestQuestion) => appliedTestQuestion.Question;
    }
}
