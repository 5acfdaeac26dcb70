/*
 * Keeps a list of selectable answer rows built from the question's answer options, and while
 * activated routes each row's selection command into ProcessSelection, which subclasses override
 * to change selection state before the base raises a change signal. Each signal notifies onChanged
 * observers with this strategy and sends a QuestionUpdate event through the tracker client.
 * Activate swaps in a fresh subscription set through a serial disposable. The helpers read or
 * reset selections under a shared lock, and UpdateFromCache restores selections from cached answer
 * ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models.Classroom;
using SylaLia.V2.Models.Test;
using SylaLia.V2.Services.ClassroomTrackerClient;
using SylaLia.Views.Classroom.Metadata;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;

namespace SylaLia.V2.ViewModels.Questions.Answers
{
    public abstract class ChoicesAnswerParticipatingStrategyBase : AnswerParticipatingStrategyBase, IChoicesAnswerStrategy
    {
        private readonly IQuestionItem question;
        private readonly IClassroomTrackerClient classroomTrackerClient;
        /// <summary>
        /// Single source of change signals; Activate attaches two subscribers, one for onChanged
        /// and one for the tracker.
        /// </summary>
        private readonly ISubject<Unit> selectionChangedSubject = new Subject<Unit>();
        /// <summary>
        /// Assigning a new disposable here disposes the previous one, so a second Activate tears
        /// down the first activation's subscriptions instead of doubling them.
        /// </summary>
        private readonly SerialDisposable serialActivationLifetime;

        /// <summary>
        /// Guards Answers in ValidateWith, HasSelected and UnselectRemain.
        /// </summary>
        private protected readonly object _answersLock = new object();

        public ChoicesAnswerParticipatingStrategyBase(
            IQuestionItem question,
            IClassroomTrackerClient classroomTrackerClient)
        {
            this.question = question;
            this.classroomTrackerClient = classroomTrackerClient;
            serialActivationLifetime = new SerialDisposable();

            ValidateWith(question.Info);
        }

        [Reactive]
        public IReadOnlyCollection<SelectableTextAnswer> Answers { get; private set; }

        private IObservable<Unit> selectionChanged => selectionChangedSubject.AsObservable();

        /// <summary>
        /// Overrides must update IsSelected and Answered before calling this, so subscribers read
        /// the new state.
        /// </summary>
        protected virtual void ProcessSelection(SelectableAnswer<TestAnswerItem> answer)
        {
            selectionChangedSubject.OnNext(Unit.Default);
        }

        public override IDisposable Activate()
        {
            var lifetime = new CompositeDisposable();

            serialActivationLifetime.Disposable = lifetime;

            logger.Debug("Choices answer activate lifetime");

            // Publish shares one change-set subscription among the pipelines below; nothing flows
            // until Connect further down, after every subscriber is attached.
            var answers = Answers.AsObservableChangeSet().Publish();

            // MergeMany subscribes to every row's command, so invoking any row's command hands
            // that row to ProcessSelection.
            answers
                .MergeMany(i => i.RequestSelectionCommand)
                .LogDebug(logger, answer => $"Selected - {answer.Value}")
                .Subscribe(ProcessSelection)
                .DisposeWith(lifetime);

            selectionChanged
                .Subscribe(
                    _ => onChanged?.OnNext(this),
                    ex => LoggerEx.Error(Log.Logger, ex, nameof(Activate)))
                .DisposeWith(lifetime);

            // The async lambda is not awaited by the subject, so the tracker send runs after the
            // signal returns, with metadata built from the question and this strategy's current
            // selections.
            selectionChanged.Subscribe(
                    async _ =>
                    {
                        await classroomTrackerClient.Send(TrackerEventType.QuestionUpdate,
                            QuestionAnswersSelectionEventMetadata.FromQuestionAndAnswer(question, this));
                    })
                .DisposeWith(lifetime);

            answers.Connect().DisposeWith(lifetime);

            // Also tying the activation to the strategy's Lifetime means disposing the strategy
            // ends the activation too.
            lifetime.DisposeWith(Lifetime);

            Disposable
                .Create(() =>
                {
                    Log.Logger.Information("Answer deactivated, Question Id-{QuestionId}, Number-{QuestionNumber}",
                        question.Id, question.Number);
                })
                .DisposeWith(lifetime);

            return lifetime;
        }

        /// <summary>
        /// When options are null or empty it returns early, so Answers keeps its prior value, which
        /// is null when called from the constructor.
        /// </summary>
        private void ValidateWith(TestQuestion question)
        {
            if (question.TestAnswerOptions.IsNullOrEmpty())
            {
                return;
            }

            lock (_answersLock)
            {
                Answers = question
                    .TestAnswerOptions
                    .Select(a => new SelectableTextAnswer(a))
                    .VerifyAndCollectToCollection();
            }
        }

        private protected bool HasSelected()
        {
            lock (_answersLock)
            {
                return Answers.Any(i => i.IsSelected);
            }
        }

        private protected void UnselectRemain(SelectableAnswer<TestAnswerItem> s)
        {
            lock (_answersLock)
            {
                foreach (var i in Answers.Where(i => !Equals(i, s)))
                {
                    i.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Each row is selected only if its Item.Id is in the cached ids; a null cache or null id
        /// list clears all rows. Example: ids {3} with rows 1, 2, 3 leaves only row 3 selected and
        /// Answered true. No change signal is raised here.
        /// </summary>
        public override void UpdateFromCache(AnsweredQuestionPlain cacheItem)
        {
            foreach (var i in Answers)
            {
                i.IsSelected = cacheItem?.SelectedAnswersIds?.Contains(i.Item.Id) ?? false;
            }

            Answered = HasSelected();
        }
    }
}
