/*
 * Supplies the defaults that concrete answer strategies override: not answered, no answer, and
 * cache updates that do nothing.
 */
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Models.Test;
using ReactiveUI;

namespace SylaLia.V2.ViewModels.Questions.Answers
{
    /// <summary>
    /// Common base for all answer strategies.
    /// </summary>
    public abstract class AnswerStrategyBase : ReactiveObject, IAnswerStrategy
    {
        public virtual bool GetAnswered() => false;

        /// <summary>
        /// Returns null unless overridden, so callers get null from any strategy that does not
        /// override it.
        /// </summary>
        public virtual TestAnswerItem GetAnswer() => null;

        public virtual void UpdateFromAnswerCache(AppliedTestQuestion appliedQuestion) { }

        public virtual void UpdateFromCache(AnsweredQuestionPlain cacheItem) { }
    }
}
