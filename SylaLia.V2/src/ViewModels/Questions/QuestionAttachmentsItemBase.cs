/*
 * Adds the question's own comment attachments to a selectable question item. The constructor only
 * stores the factory and the cache info. The attachments object is created from Info when Activate
 * runs, so QuestionAttachments is null until the first activation.
 */
#region using

using System;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Models;
using SylaLia.V2.ViewModels.Attachments;
using ReactiveUI.Fody.Helpers;
using Serilog.Extensions.Logging;

#endregion using && namespace

namespace SylaLia.V2.ViewModels.Questions
{
	public abstract class QuestionAttachmentsItemBase : SelectableQuestionItemBase, IQuestionAttachmentsItem
	{
		protected readonly ICacheItemInfo CacheItemInfo;
		private readonly Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory;

		protected QuestionAttachmentsItemBase (
			int number,
			TestQuestion question,
			ICacheItemInfo cacheItemInfo,
			Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory)
			: base (number, question)
		{
			CacheItemInfo = cacheItemInfo;
			this.commentAttachmentsFactory = commentAttachmentsFactory;
		}

		protected override void Activate ()
		{
			base.Activate ();

			// This runs after base activation and assigns a new object on every call; being
			// reactive, the property raises a change notification.
			QuestionAttachments = commentAttachmentsFactory (Info, CacheItemInfo);
		}

		[Reactive]
		public ICommentAttachments QuestionAttachments { get; private set; }
	}
}
