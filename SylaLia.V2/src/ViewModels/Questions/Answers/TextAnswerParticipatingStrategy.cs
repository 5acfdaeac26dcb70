/*
 * Free-text answer strategy: edits go through a validated string whose validity drives Answered
 * for the whole object lifetime. While activated, the edited value is normalized, pushed into
 * TextAnswer, ContentLenght and WordsCount on the main thread, and each distinct change notifies
 * onChanged; FinishEditCommand also notifies on demand. UpdateFromCache writes cached text back
 * into the editor, which feeds the same pipeline.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Common.Validation;
using SylaLia.V2.Models.Test;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels.Questions.Answers
{
    public class TextAnswerParticipatingStrategy : AnswerParticipatingStrategyBase, ITextAnswerStrategy
    {
        private readonly string placeholder;
        private readonly int textLimitContent;
        private readonly int textLimitWords;

        private CompositeDisposable activatedLifetime;
        
        public TextAnswerParticipatingStrategy()
        {
            // The rule yields an empty string for any non-empty input and the localized prompt
            // otherwise, falling back to empty when that resource is null.
            EditableTextAnswer = new ValidatableString(
                    p => !string.IsNullOrEmpty(p) && p.Length >= 1 ? string.Empty : Localize.EnterValidAnswer ?? string.Empty)
                .DisposeWith(Lifetime);

            EditableTextAnswer.IsValid.Subscribe(b => Answered = b).DisposeWith(Lifetime);
            
            FinishEditCommand = ReactiveCommand.Create<Unit, Unit>(_ =>
            {
                onChanged?.OnNext(this);

                return default;
            });

            // On disposal the command property is cleared, so bindings no longer reach it.
            Lifetime.Add(Disposable.Create(() =>
            {
                FinishEditCommand = null;
            }));
        }

        public ValidatableString EditableTextAnswer { get; set; }

        [ObservableAsProperty]
        public string TextAnswer { get; }
        
        [ObservableAsProperty]
        public int ContentLenght { get; }
        
        [ObservableAsProperty]
        public int WordsCount { get; }

        public ReactiveCommand<Unit, Unit> FinishEditCommand { get; private set; }
        
        public override IDisposable Activate()
        {
            // Re-activation first disposes the previous subscriptions so pipelines are not
            // duplicated.
            activatedLifetime?.Dispose();
            activatedLifetime = new CompositeDisposable();
            
            // Null maps to empty and repeats are dropped, so clearing a null value to empty raises
            // nothing; Publish shares one source until Connect below.
            var connectable = this
                .WhenAnyValue(p => p.EditableTextAnswer.Value)
                .Select(s=> s ?? string.Empty)
                .DistinctUntilChanged()
                .Publish();

            connectable.ObserveOn(RxApp.MainThreadScheduler).ToPropertyEx(this, x => x.TextAnswer).DisposeWith(activatedLifetime);
            
            // StartWith gives the count properties 0 before the connected source emits its current
            // value.
            connectable.StartWith(string.Empty).Select(s=> s.Length).ObserveOn(RxApp.MainThreadScheduler).ToPropertyEx(this, x => x.ContentLenght).DisposeWith(activatedLifetime);
            
            connectable.StartWith(string.Empty).Select(s=> s.WordsCount()).ObserveOn(RxApp.MainThreadScheduler).ToPropertyEx(this, x => x.WordsCount).DisposeWith(activatedLifetime);

            connectable.Subscribe(_ =>
            {
                onChanged?.OnNext(this);
            }).DisposeWith(activatedLifetime);
            
            connectable.Connect().DisposeWith(activatedLifetime);
            
            // Also tying it to Lifetime ensures disposing the strategy ends the activation.
            activatedLifetime.DisposeWith(Lifetime);

            // Disposes whatever activation is stored when this runs, which after another Activate
            // is the newer one.
            return Disposable.Create(() =>
            {
                activatedLifetime?.Dispose();
            });
        }

        public override void UpdateFromCache(AnsweredQuestionPlain cacheItem)
        {
            // A null cache sets Value to null, which the activated pipeline maps to an empty
            // answer.
            EditableTextAnswer.Value = cacheItem?.Text;
        }
    }
}
