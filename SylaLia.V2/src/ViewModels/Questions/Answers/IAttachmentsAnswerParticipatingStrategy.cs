using SylaLia.V2.ViewModels.Attachments;

namespace SylaLia.V2.ViewModels.Questions.Answers
{
    /// <summary>
    /// An answer that consists of submitted files.
    /// </summary>
    public interface IAttachmentsAnswerParticipatingStrategy : IAnswerStrategy
    {
        ISubmitAttachments SubmitAttachments { get; }
    }

    /// <summary>
    /// A result's submitted files; its view lists them as attachments.
    /// </summary>
    public interface IAttachmentsAnswerStrategy : IAnswerStrategy, IAttachments
    {
    }
}
