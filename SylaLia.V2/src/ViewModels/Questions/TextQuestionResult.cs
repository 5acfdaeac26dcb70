/*
 * Result view of a plain text question. It adds nothing to QuestionResultItemBase and only
 * forwards its number, applied question, cache info, answer strategy factory, comment attachments
 * factory, overlay presenter and overlay factory to the base constructor. All of its behaviour
 * therefore comes from the base class.
 */
using System;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Models;
using SylaLia.V2.Services.OverlayPresenter;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.ViewModels.Questions.Answers;
using SylaLia.V2.ViewModels.Questions.Results;

namespace SylaLia.V2.ViewModels.Questions
{
    public class TextQuestionResult : QuestionResultItemBase, ITextQuestion
    {
        public TextQuestionResult(int number, 
            AppliedTestQuestion appliedQuestion, 
            ICacheItemInfo cacheItemInfo,            
            Func<IQuestionResultItem, IAnswerStrategy> answerStrategyFactory,
            Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory,
            IOverlayPresenter overlayPresenter,
            Func<IQuestionResultItem, QuestionResultOverlayVm> questionResultOverlayVmFactory)
            : base(number, appliedQuestion, cacheItemInfo, answerStrategyFactory, commentAttachmentsFactory, overlayPresenter, questionResultOverlayVmFactory)
        {                        
        }
    }
}
