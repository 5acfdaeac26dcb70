/*
 * Serializable record of one test attempt that holds its timestamps and answered questions in a
 * dictionary keyed by Guid. It converts implicitly into a SubmitTestRequest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;

namespace SylaLia.V2.Models.Test
{
    public class ParticipateTestPlain : IItemModel<Guid>
    {
        public Guid Id { get; set; }
        public TestType TestType { get; set; }
        public string Name { get; set; }
        public DateTimeOffset? JoinedAt { get; set; }
        public DateTimeOffset? СanRejoinUntil { get; set; }
        public DateTimeOffset? CompletedAt { get; set; }

        /// <summary>
        /// Initialized empty, so the conversion below can enumerate it right after construction
        /// without checking for null.
        /// </summary>
        public Dictionary<Guid, AnsweredQuestionPlain> AnsweredQuestions { get; set; } = new Dictionary<Guid, AnsweredQuestionPlain>();

        public static implicit operator SubmitTestRequest(ParticipateTestPlain x)
        {
            // Timestamps are normalized through UtcDateTime, and null timestamps stay null. Each
            // dictionary value goes through the implicit conversion of AnsweredQuestionPlain, and
            // the keys themselves are not passed on.
            return new SubmitTestRequest(x.Id,
                                         x.JoinedAt?.UtcDateTime,
                                         x.CompletedAt?.UtcDateTime,
                                         x.AnsweredQuestions.Select(a => (SubmitTestQuestionAnswer) a.Value).VerifyAndCollectToCollection());
        }

        [JsonIgnore]
        public Guid Key => Id;
    }
}
