/*
 * Request and response shapes for submitting a test. SubmitTestRequest carries the test id,
 * optional join and completion times, and one SubmitTestQuestionAnswer per question. Each answer
 * holds the question id, a status, typed text, selected answer ids and the ids of attached files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs
{
    public class SubmitTestResponse : BaseModel
    {
    }

    public class SubmitTestQuestionAnswer
    {
        /// <summary>
        /// Parameterless constructor marked for the serializer, so deserialization keeps the
        /// empty-list and empty-text defaults for missing fields.
        /// </summary>
        [JsonConstructor]
        public SubmitTestQuestionAnswer()
        {
        }
        public SubmitTestQuestionAnswer(Guid id
            , QuestionStatus status
            , string? text
            , IEnumerable<ExtendedFileInfo>? attachments
            , IEnumerable<Guid>? selectedAnswersNumbers
            )
        {
            Id = id;
            Status = status;
            Text = text;
            // Keeps only each file's Id; the Select is lazy, so the ids are read when the sequence
            // is enumerated. Null attachments give null.
            SubmittedAttachments = attachments?.Select(a => a.Id);
            // A null argument here, or null text above, replaces the default value set by the
            // initializer.
            SelectedAnswersIds = selectedAnswersNumbers;
        }

        [JsonPropertyName("questionId")]
        public Guid Id
        {
            get;
            private set;
        }

        public QuestionStatus Status
        {
            get;
            set;
        }

        [JsonPropertyName("selectedAnswers")]
        public IEnumerable<Guid> SelectedAnswersIds
        {
            get;
            private set;
        } = new List<Guid>();

        [JsonPropertyName("text")]
        public string Text
        {
            get;
            private set;
        } = "";

        [JsonPropertyName("attachments")]
        public IEnumerable<Guid>? SubmittedAttachments
        {
            get;
            set;
        }
    }

    public class SubmitTestRequest : IItemModel<Guid>
    {
        /// <summary>
        /// The times are DateTime rather than DateTimeOffset and may be null; the answers are
        /// stored exactly as given.
        /// </summary>
        public SubmitTestRequest(Guid id, DateTime? joinedAt, DateTime? completedAt, IEnumerable<SubmitTestQuestionAnswer> testAnswers)
        {
            Id = id;
            JoinedAt = joinedAt;
            CompletedAt = completedAt;
            TestAnswers = testAnswers;
        }
        [JsonPropertyName("testId")]
        public Guid Id
        {
            get;
            set;
        }
        public DateTime? JoinedAt
        {
            get;
            set;
        }
        public DateTime? CompletedAt
        {
            get;
            set;
        }
        [JsonPropertyName("testAnswers")]
        public IEnumerable<SubmitTestQuestionAnswer> TestAnswers
        {
            get;
            set;
        }
        [JsonIgnore]
        public Guid Key => Id;
    }
}
