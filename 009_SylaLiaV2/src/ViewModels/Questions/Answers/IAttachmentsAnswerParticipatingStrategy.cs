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

    public interface IAttachmentsAnswerStrategy : IAnswerStrategy
    {
    }
}
