/*
 * A question view model whose answer strategy is built only when the item activates, through a
 * factory that receives this item and its cache info. UpdateFromCache can run before activation:
 * it activates first if needed, copies the cached status and hands the cached answer to the
 * strategy.
 */
using System;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Test;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.ViewModels.Questions.Answers;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels.Questions
{
    public abstract class AnswerParticipatingStrategyQuestionItemBase : QuestionAttachmentsItemBase,
        IAnswerParticipatingStrategyQuestionItem
    {
        /// <summary>
        /// Receives this item and its CacheItemInfo; it is called again on every activation, so
        /// each activation gets a fresh strategy.
        /// </summary>
        readonly Func<IQuestionItem, ICacheItemInfo, IAnswerParticipatingStrategy> answerStrategyFactory;

        protected AnswerParticipatingStrategyQuestionItemBase(int number, TestQuestion question,
            ICacheItemInfo cacheItemInfo,
            Func<IQuestionItem, ICacheItemInfo, IAnswerParticipatingStrategy> answerStrategyFactory,
            Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory) : base(number,
            question, cacheItemInfo, commentAttachmentsFactory)
        {
            this.answerStrategyFactory = answerStrategyFactory;
        }

        [Reactive] 
		public IAnswerParticipatingStrategy Answer { get; private set; }

        protected override void Activate()
        {
	        base.Activate();
	        // The base activation runs first, so the strategy is created after whatever setup the
	        // base class does.
	        Answer = answerStrategyFactory(this, CacheItemInfo);
        }

        public void UpdateFromCache(AnsweredQuestionPlain cacheItem)
        {
	        // Without this check, restoring a never-activated item would dereference a null Answer
	        // on the last line.
	        if (Answer is null)
				Activate();
			
			Status = cacheItem.Status;
			Answer.UpdateFromCache(cacheItem);
        }
    }
}
