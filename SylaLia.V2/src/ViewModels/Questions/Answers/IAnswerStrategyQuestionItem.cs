/*
 * Answer strategy contract: it reads whether a question is answered and gets the answer item,
 * restores from an applied test question or a cached answered question, and question items hold a
 * settable strategy.
 */
using Campus.API.V2.RestClient.DTOs.Schedule;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;


namespace SylaLia.V2.ViewModels.Questions.Answers
{
    public interface IAnswerStrategy
    {
        bool GetAnswered();
        TestAnswerItem GetAnswer();

        void UpdateFromAnswerCache(AppliedTestQuestion appliedQuestion);

        void UpdateFromCache(Models.Test.AnsweredQuestionPlain cacheItem);
    }

    public interface IAnswerStrategyQuestionItem : IQuestionAttachmentsItem
    {
        [Reactive] IAnswerStrategy Answer { get; set; }
    }
}
