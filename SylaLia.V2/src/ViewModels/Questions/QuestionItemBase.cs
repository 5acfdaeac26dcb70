#region using

using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms;
using Serilog;
using Serilog.Extensions.Logging;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

#endregion using && namespace

namespace SylaLia.V2.ViewModels.Questions
{
	public class QuestionItemBase : ReactiveObject, IQuestionItem
	{
		/// <summary>
		/// Subscriptions tied to this item; disposed together in Dispose.
		/// </summary>
		protected readonly CompositeDisposable Lifetime = new CompositeDisposable ();
		protected readonly ILogger logger;

		public QuestionItemBase (int number, TestQuestion info)
		{
			logger = this.Logger ();
			// A default question leaves all question properties unset, with Number at zero and no
			// PointsInfo.
			ValidateWith (number, info);

			// The command's result is the question number, so subscribers learn which question
			// asked to be selected.
			RequestSelectionCommand = ReactiveCommand.Create (() => Number);
		}

		/// <inheritdoc />
		/// <summary>
		/// Original test question retrieved from backend api
		/// </summary>
		public TestQuestion Info { get; private set; }
		/// <summary>
		/// Id of the test question
		/// </summary>
		public Guid Id { get; private set; }
		/// <summary>
		/// Question number should be consequent and unique for all questions in the test
		/// </summary>
		public int Number { get; set; }
		/// <inheritdoc />
		/// <summary>
		/// Localized question text name
		/// </summary>
		public string Name { get; private set; }
		/// <inheritdoc />
		/// <summary>
		/// Localized question description
		/// </summary>
		public string Description { get; private set; }
		/// <inheritdoc />
		/// <summary>
		/// Collection of presentation specific formulas [KaTeX, LaTeX]
		/// </summary>
		public IEnumerable<string> Formulas { get; private set; }
		/// <inheritdoc />
		public TestQuestionType QuestionType { get; private set; }
		/// <inheritdoc />
		public TestAnswerType AnswerType { get; private set; }
		/// <inheritdoc />
		/// <summary>
		/// Current progress status of the question solving process
		/// </summary>
		[Reactive]
		public QuestionStatus Status { get; set; }
		/// <inheritdoc/>
		/// <summary>
		/// Information about amount of points for the question and collecting rule (all or some of the answers)
		/// </summary>
		public string PointsInfo { get; set; }

		#region Commands

		public ReactiveCommand<Unit, int> RequestSelectionCommand { get; }
		#endregion Commands

		private void ValidateWith (int number, TestQuestion question)
		{
			if (question.IsDefault ())
			{
				return;
			}

			Info = question;
			Number= number;
			Id = question.Id;
			Name = question.Name;
			Description = question.Description;
			Formulas = question.Formulas;
			QuestionType = question.QuestionType;
			AnswerType = question.AnswerType;
			// A MaxPoints of zero or less shows the not-found text; otherwise, for example with 5
			// points and a multiple-answer question that needs all answers, it reads the
			// max-points label, ": 5", then the all-answers suffix.
			PointsInfo = question.MaxPoints > 0
				? $"{Localize.MaxPoints}: {question.MaxPoints}" +
					GetAllAnswersRequired (question.AllAnswersRequired, question.AnswerType)
				: Localize.PointsNotFound;
		}

		public SubmitType SubmitType => AnswerType.ToSubmitType ();
		/// <summary>
		/// For example, question 3 gives the prefix "Q3".
		/// </summary>
		public string FilePrefix => $"Q{Number}";

		/// <summary>
		/// The suffix appears only for multiple-answer questions whose AllAnswersRequired is true;
		/// null counts as false.
		/// </summary>
		protected string GetAllAnswersRequired (bool? allAnswersRequired, TestAnswerType type)
			=> type != TestAnswerType.MultipleSelect || !allAnswersRequired.GetValueOrDefault ()
				? string.Empty
				: $". {Localize.AllAnswersRequired}";

		public void Dispose ()
		{
			Lifetime?.Dispose ();
			Log.Logger.WithTag ("[QuestionItemBase]").Debug ("{Type} is disposed", GetType ().Name);
		}
	}
}
