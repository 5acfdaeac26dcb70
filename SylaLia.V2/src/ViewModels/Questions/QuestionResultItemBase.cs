/*
 * Presents a finished question's result: the answer strategy, the teacher's comment attachments,
 * the scored-points text and the review flags. The constructor works in a fixed order. Activation
 * builds the question attachments, ValidateWith copies the result data, and only then is the
 * answer strategy factory given this item. ShowAnswerDetailsCommand opens an overlay built from
 * this item. A null appliedQuestion passes a null question to the base.
 */
#region using

using System;
using System.Reactive;
using System.Reactive.Linq;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Models;
using SylaLia.V2.Services.OverlayPresenter;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.ViewModels.Questions.Answers;
using SylaLia.V2.ViewModels.Questions.Results;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog.Extensions.Logging;

#endregion using && namespace

namespace SylaLia.V2.ViewModels.Questions
{
	public class QuestionResultItemBase : QuestionAttachmentsItemBase, IQuestionResultItem
	{
		/// <summary>
		/// Kept here because the base class's copy is private and the teacher comment needs the
		/// same factory.
		/// </summary>
		private readonly Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory;

		#region Properties

		[Reactive]
		public IAnswerStrategy Answer { get; set; }
		public ICommentAttachments TeacherCommentAttachments { get; private set; }

		public AppliedTestQuestion AppliedQuestion { get; private set; }

		public string ScoredPointsInfo { get; private set; }

		public bool NotValid { get; private set; }

		/// <summary>
		/// Questions check will be verified by teacher
		/// </summary>
		public bool InReview { get; private set; }

		#endregion Properties

		#region Commands

		public ReactiveCommand<Unit, Unit> ShowAnswerDetailsCommand { get; }

		#endregion Commands

		public QuestionResultItemBase (
			int number,
			AppliedTestQuestion appliedQuestion,
			ICacheItemInfo cacheItemInfo,
			Func<IQuestionResultItem, IAnswerStrategy> answerStrategyFactory,
			Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory,
			IOverlayPresenter overlayPresenter,
			Func<IQuestionResultItem, QuestionResultOverlayVm> questionResultOverlayVmFactory)
			: base (number, appliedQuestion?.Question, cacheItemInfo, commentAttachmentsFactory)
		{
			this.commentAttachmentsFactory = commentAttachmentsFactory;
			// A result is never selected the way a participating question is, so its question
			// attachments, which the image and audio results read at once, are made here.
			Activate ();
			// The answer strategy reads AppliedQuestion, so the result is applied first.
			ValidateWith (appliedQuestion, cacheItemInfo);
			Answer = answerStrategyFactory (this);

			ShowAnswerDetailsCommand = ReactiveCommand.CreateFromTask (async () =>
			{
				// The overlay view model is created only when the presenter asks for it, wrapped
				// in an already completed task.
				await overlayPresenter.Show (() => System.Threading.Tasks.Task.FromResult (questionResultOverlayVmFactory (this)));
			});
		}

		private void ValidateWith (AppliedTestQuestion appliedQuestion, ICacheItemInfo cacheItemInfo)
		{
			if (appliedQuestion.IsDefault ())
			{
				return;
			}

			AppliedQuestion = appliedQuestion;
			// The status comes from the stored result, not from selection as with participating
			// questions.
			Status = appliedQuestion.Status;
			TeacherCommentAttachments?.Dispose ();
			// On the constructor's only call the property is still null, so the factory builds it
			// from the teacher comment.
			TeacherCommentAttachments = TeacherCommentAttachments ?? commentAttachmentsFactory (appliedQuestion.TeacherComment, cacheItemInfo);
			// True when the question is not auto-checked and the teacher has not checked it yet.
			InReview = !appliedQuestion.Question.IsAutoCheck () && !Status.IsCheckedByTeacher ();
			NotValid = appliedQuestion.Status.IsNotValid ();
			// Example: MaxPoints 10 and Points 7 format Localize.ScoredPointsInfo with 7 and 10. A
			// multiple-select question with AllAnswersRequired appends the all-answers-required
			// text, and a trailing space always follows. Zero MaxPoints or negative Points yield
			// PointsNotFound.
			ScoredPointsInfo = appliedQuestion.Question.MaxPoints > 0 && appliedQuestion.Points >= 0
				? string.Format (Localize.ScoredPointsInfo, appliedQuestion.Points, appliedQuestion.Question.MaxPoints) +
					GetAllAnswersRequired (appliedQuestion.Question.AllAnswersRequired, appliedQuestion.Question.AnswerType) + " "
				: Localize.PointsNotFound;
		}
	}
}
