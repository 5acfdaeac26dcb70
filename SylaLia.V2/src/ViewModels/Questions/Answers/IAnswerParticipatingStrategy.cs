/*
 * An answer given during participation: disposable, activated for a scope, reporting whether it is
 * answered, signalling changes with itself as the value, and restorable from a cached answered
 * question.
 */
using System;

namespace SylaLia.V2.ViewModels.Questions.Answers
{
    public interface IAnswerParticipatingStrategy : IDisposable
    {
        bool Answered { get; }
        IDisposable Activate();
        IObservable<IAnswerParticipatingStrategy> OnChanged { get; }
        void UpdateFromCache(Models.Test.AnsweredQuestionPlain cacheItem);
    }

    public interface IAnswerParticipatingStrategyQuestionItem : IQuestionAttachmentsItem
    {
        IAnswerParticipatingStrategy Answer { get; }
        void UpdateFromCache(Models.Test.AnsweredQuestionPlain cacheItem);
    }
}
