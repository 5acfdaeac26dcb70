/*
 * Declares the text question type for a test in progress and adds no members of its own. Answering
 * and comment attachments behave as ParticipatingQuestionItemBase defines them.
 */
using System;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.ViewModels.Questions.Answers;

namespace SylaLia.V2.ViewModels.Questions
{
    /// <summary>
    /// Text question taken during a test; all behaviour comes from the base class.
    /// </summary>
    public class TextQuestion : ParticipatingQuestionItemBase
    {
        /// <summary>
        /// Passes all five arguments unchanged to the base constructor and does nothing else.
        /// </summary>
        public TextQuestion(int number,
            TestQuestion question,
            ICacheItemInfo cacheItemInfo,
            Func<IQuestionItem, ICacheItemInfo, IAnswerParticipatingStrategy> answerStrategyFactory,
            Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory)
        : base(number, question, cacheItemInfo, answerStrategyFactory, commentAttachmentsFactory)
        { }
    }
}
