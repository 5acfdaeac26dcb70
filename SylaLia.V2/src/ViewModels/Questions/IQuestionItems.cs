/*
 * Layers the question item contracts: a base item with its test question, number, type, status and
 * selection command, then a selectable item, one with question attachments, and one with an answer
 * strategy, with result and participating items built on them. Small marker interfaces tag audio,
 * text and image questions, and each item states its submission type and file prefix.
 */
using System;
using System.Reactive;
using System.Runtime.InteropServices;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Common.Validation;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.ViewModels.Questions.Answers;
using ReactiveUI;

namespace SylaLia.V2.ViewModels.Questions
{
    public enum SubmitType
    {
        Attachment,
        Image,
        Voice
    }

    public interface ISubmitUnitInfo
    {
        SubmitType SubmitType { get; }
        string FilePrefix { get;  }
    }

    /// <summary>
    /// Base model for question
    /// </summary>
    public interface IQuestionItem : IReactiveObject, Splat.IEnableLogger, IDisposable, ISubmitUnitInfo
    {
        TestQuestion Info { get; }

        Guid Id { get; }

        /// <summary>
        /// Number is settable, while the other identifying members are read-only.
        /// </summary>
        int Number { get; set; }
        string Description { get; }
        TestQuestionType QuestionType { get; }
        TestAnswerType AnswerType { get; }
        QuestionStatus Status { get; }

        ReactiveCommand<Unit, int> RequestSelectionCommand { get; }
    }

    public interface ISelectableQuestionItem : IQuestionItem
    {
        bool Selected { get; }
        void ReleaseSelected();
        void SetSelected();
    }

    public interface IQuestionAttachmentsItem : ISelectableQuestionItem
    {
        ICommentAttachments QuestionAttachments { get; }
    }

    public interface IAnswerStrategyQuestionItem : IQuestionAttachmentsItem
    {
        IAnswerStrategy Answer { get; set; }
    }

    /// <summary>
    /// Of the three question markers, only the audio one has a member, its player.
    /// </summary>
    public interface IAudioQuestion
    {
        Services.Media.AudioPlayer AudioPlayer { get; }
    }

    public interface ITextQuestion
    {
    }

    public interface IImageQuestion
    {
    }

    /// <summary>
    /// A result adds the teacher's comment attachments, the applied question and a command to show
    /// answer details on top of the answer strategy item.
    /// </summary>
    public interface IQuestionResultItem : IAnswerStrategyQuestionItem
    {
        ICommentAttachments TeacherCommentAttachments { get; }
        AppliedTestQuestion AppliedQuestion { get; }
        ReactiveCommand<Unit, Unit> ShowAnswerDetailsCommand { get; }
    }

    public interface ITextQuestionItem : IQuestionItem
    {
        ValidatableString TextAnswer { get; }

        int ContentLenght { get; }
        int WordsCount { get; }
    }

    /// <summary>
    /// Participating items add a stream of status changes to the participating answer strategy
    /// item.
    /// </summary>
    public interface IParticipatingQuestionItem : IAnswerParticipatingStrategyQuestionItem
    {
        IObservable<QuestionStatus> StatusCnx { get; }
    }
}
