/*
 * Base for answer strategies that take part in answering. Derived classes publish themselves
 * through onChanged when their answer state changes and set Answered. They register subscriptions
 * in Lifetime so that Dispose tears them all down. Activate and UpdateFromCache are left to the
 * derived types.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using SylaLia.V2.Models.Test;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Unit = System.Reactive.Unit;

namespace SylaLia.V2.ViewModels.Questions.Answers
{
    public abstract class AnswerParticipatingStrategyBase : AnswerStrategyBase, IAnswerParticipatingStrategy
    {
        protected readonly Serilog.ILogger logger;
        /// <summary>
        /// Subscribers see this only through OnChanged, which hides the subject so outside code
        /// cannot push values into it.
        /// </summary>
        protected readonly ISubject<IAnswerParticipatingStrategy> onChanged = new Subject<IAnswerParticipatingStrategy>();
        protected readonly CompositeDisposable Lifetime = new CompositeDisposable();

        [Reactive]
        public bool Answered { get; protected set; }

        public IObservable<IAnswerParticipatingStrategy> OnChanged => onChanged.AsObservable();

        public AnswerParticipatingStrategyBase()
        {
            logger = LoggerEx.Logger<AnswerParticipatingStrategyBase>(this);
        }

        public void Dispose()
        {            
            Lifetime?.Dispose();
            logger.Information("is disposed");
        }

        public abstract IDisposable Activate();

        public abstract override void UpdateFromCache(AnsweredQuestionPlain cacheItem);
    }
}
