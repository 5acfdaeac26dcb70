/*
 * Concrete comment-plus-attachments holder, together with an extension that builds one from any
 * ICommentAttachmentModel using two selectors.
 */
using Campus.Common.SharedHelpers.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public class CommentAttachmentsInfo : ICommentAttachmentInfo
    {
        public string Comment
        {
            get;
            set;
        } = null!;
        public ExtendedFileInfo[] Attachments
        {
            get;
            set;
        } = null!;
    }

    public static class CommentAttachmentsInfoEx
    {
        /// <summary>
        /// Attachments are copied into an array once, and without a comment selector the comment is
        /// null. Returns null when the attachments pass IsNullOrEmpty and the comment is null or
        /// empty. Otherwise null parts become an empty string and an empty array. Example: no
        /// attachments with comment "ok" gives Comment "ok" and an empty array.
        /// </summary>
        public static ICommentAttachmentInfo? SelectFrom<T>(this T model, Func<T, IEnumerable<ExtendedFileInfo>?> attachmentsSelector, Func<T, string?>? commentSelector = null) where T : class, ICommentAttachmentModel
        {
            var attachments = attachmentsSelector.Invoke(model)?.ToArray();
            var comment = commentSelector == null ? null : commentSelector.Invoke(model);
            return attachments.IsNullOrEmpty() && string.IsNullOrEmpty(comment) ? null :
                new CommentAttachmentsInfo
                {
                    Comment = comment ?? "",
                    Attachments = attachments ?? Array.Empty<ExtendedFileInfo>()
                }
                ;
        }
    }
}
