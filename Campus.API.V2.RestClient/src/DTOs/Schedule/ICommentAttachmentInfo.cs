namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Comment and attachement info for test and homework
    /// </summary>
    /// <seealso cref="Campus.API.V2.RestClient.DTOs.Schedule.AppliedHomeworkCommentInfo" />
    /// <seealso cref="Campus.API.V2.RestClient.DTOs.Schedule.AppliedTestCommentInfo" />
    public interface ICommentAttachmentInfo
    {
        /// <summary>
        /// Gets the comment.
        /// </summary>
        /// <value>
        /// The comment text.
        /// </value>
        string Comment { get; }

        /// <summary>
        /// Gets the attachments.
        /// </summary>
        /// <value>
        /// The attachments array. FilesInfo
        /// </value>
        ExtendedFileInfo[] Attachments { get; }
    }
}

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Marks a model that carries a comment and attachments, so CommentAttachmentsInfoEx.SelectFrom applies to it.
    /// </summary>
    public interface ICommentAttachmentModel
    {
    }
}
