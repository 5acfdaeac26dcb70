/*
 * One answer option of a test question, with its text, formulas, a validity flag and its question
 * id. It exposes Text as the IAnswer Value. Random builds a sample whose Id, Name and Text share
 * one new Guid.
 */
using System;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public class TestAnswerItem : BaseModel, IAnswer
    {
        public bool? IsValid { get; set; }

        public string? Text { get; set; }

        /// <summary>
        /// Value is computed from Text and ignored by the serializer, so the answer text is written
        /// to JSON only once.
        /// </summary>
        [JsonIgnore]
        public string? Value => this.Text;

        public string[]? Formulas { get; set; }

        public Guid QuestionId { get; set; }

        public static TestAnswerItem Random(Guid questionId, TestQuestionType questionType = TestQuestionType.Text, TestAnswerType answerType = TestAnswerType.SingleSelect)
        {
            var id = Guid.NewGuid();
            // IsValid is set to false rather than left null.
            return new TestAnswerItem
                   {
                       Id          = id,
                       Name        = $"{id}",
                       IsValid     = false,
                       Text        = $"{id}",
                       Formulas    = Array.Empty<string>(),
                       QuestionId  = questionId,
                   };
        }
    }
}
