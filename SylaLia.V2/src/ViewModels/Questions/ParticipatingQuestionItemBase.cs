#region using

using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Models;
using SylaLia.V2.ViewModels.Attachments;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.XamForms;
using Serilog.Extensions.Logging;
using Xamarin.Forms;

#endregion using && namespace

namespace SylaLia.V2.ViewModels.Questions
{
	/// <summary>
	/// Derives a question's progress status from its selection and from its answer. Selecting the
	/// question raises the status to Active, starts watching Answer.Answered to move between Active
	/// and Answered, and activates the answer. Deselecting disposes those per-selection
	/// subscriptions and raises the status to Visited. StatusCnx gives every subscriber the same
	/// deduplicated stream of status changes.
	/// </summary>
	public abstract class ParticipatingQuestionItemBase : AnswerParticipatingStrategyQuestionItemBase, IParticipatingQuestionItem
	{
		/// <summary>
		/// Holds the answer watcher and the answer activation for the current selection; a new
		/// container replaces it on each selection.
		/// </summary>
		private CompositeDisposable selectedStateLifetime;

		protected ParticipatingQuestionItemBase (
			int number,
			TestQuestion question,
			ICacheItemInfo cacheItemInfo,
			Func<IQuestionItem, ICacheItemInfo, Answers.IAnswerParticipatingStrategy>
				answerStrategyFactory,
			Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory)
			: base (
				number,
				question,
				cacheItemInfo,
				answerStrategyFactory,
				commentAttachmentsFactory)
		{
			// Publish with RefCount shares one upstream subscription: it starts with the first
			// subscriber and ends when the last one leaves. DistinctUntilChanged drops repeated
			// equal statuses.
			StatusCnx = this
				.WhenAnyValue (p => p.Status)
				.DistinctUntilChanged ()
				.Publish ()
				.RefCount ();
		}

		protected override void Activate ()
		{
			base.Activate ();

			// SkipWhile ignores the initial false values until the first selection, so a question
			// that was never selected is never marked Visited.
			this
				.WhenAnyValue (p => p.Selected)
				.SkipWhile (b => !b)
				.Subscribe (selected =>
				{
					if (selected)
					{
						this.CheckIfHigherAndSet (QuestionStatus.Active);
						// The container is also added to Lifetime, so disposing the question ends
						// the current selection's subscriptions too.
						selectedStateLifetime = new CompositeDisposable ()
							.DisposeWith (Lifetime);

						// WhenAnyValue emits the current value at once, so a question already
						// answered moves straight to Answered when selected.
						this.WhenAnyValue (p => p.Answer.Answered)
							.Subscribe (answered =>
							{
								if (answered)
								{
									this.CheckIfHigherAndSet (QuestionStatus.Answered);
									return;
								}

								// Clearing an answer moves Answered back to Active directly;
								// other states only drop to Active through
								// CheckIfLowerAndDowngrade.
								if (Status == QuestionStatus.Answered)
								{
									Status = QuestionStatus.Active;
									return;
								}

								this.CheckIfLowerAndDowngrade (QuestionStatus.Active);
							})
							.DisposeWith (selectedStateLifetime);

						// The answer stays active only until the question is deselected, when
						// selectedStateLifetime is disposed.
						Answer.Activate ()
							.DisposeWith (selectedStateLifetime);
						return;
					}

					// Deselecting stops watching the answer, and the status is raised to Visited only
					// if it is below Visited.
					selectedStateLifetime?.Dispose ();
					this.CheckIfHigherAndSet (QuestionStatus.Visited);
				})
				.DisposeWith (Lifetime);
		}
		
		public IObservable<QuestionStatus> StatusCnx { get; }
	}
}
