/*
 * Body for submitting homework. The homework id goes out as homeworkId, the comment as
 * studentComment and the uploaded file ids as attachments. All values come from the constructor.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Campus.API.V2.RestClient.DTOs
{
    public class SubmitHomeworkRequest : IItemModel<Guid>
    {
        public SubmitHomeworkRequest(Guid id, string studentComment, IEnumerable<Guid> submitAttachments)
        {
            Id = id;
            StudentComment = studentComment;
            SubmitAttachments = submitAttachments;
        }

        [JsonPropertyName("homeworkId")]
        public Guid Id
        {
            get;
            set;
        }

        [JsonPropertyName("studentComment")]
        public string StudentComment
        {
            get;
            set;
        }

        [JsonPropertyName("attachments")]
        public IEnumerable<Guid> SubmitAttachments
        {
            get;
            set;
        }

        /// <summary>
        /// Excluded from JSON; it only exposes Id to IItemModel users.
        /// </summary>
        [JsonIgnore]
        public Guid Key => Id;
    }
}
