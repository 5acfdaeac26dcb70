/*
 * Splits a question's attachments into images and everything else when the question is activated.
 * It starts saving every image that is not cached yet, then publishes both lists on the UI thread.
 * QuestionAttachments is read right after base activation. Once QuestionImages holds items, later
 * activations return early and neither split nor save again.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Xamarin.Forms;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Serilog.Extensions.Logging;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Cache;
using SylaLia.V2.ViewModels.Attachments;
using ReactiveUI.Fody.Helpers;

#endregion using && namespace

namespace SylaLia.V2.ViewModels.Questions
{
	public class ImageQuestion : ParticipatingQuestionItemBase
	{
		public ImageQuestion (int number, TestQuestion question, ICacheItemInfo cacheItemInfo, Func<IQuestionItem, ICacheItemInfo, Answers.IAnswerParticipatingStrategy> answerStrategyFactory, Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory) : base(number, question, cacheItemInfo, answerStrategyFactory, commentAttachmentsFactory)
		{}

		protected override void Activate ()
		{
			base.Activate ();
			this.Logger ();

			if (QuestionImages.NotNullAndAny ())
			{
				return;
			}

			// Together with the next line this partitions the list, so each attachment lands in
			// exactly one of the two collections.
			var imageAttachments = QuestionAttachments.Attachments.Where (a => a.Type.IsImageType ()).VerifyAndCollectToCollection ();
			var otherAttachments = QuestionAttachments.Attachments.Where (a => !a.Type.IsImageType ()).VerifyAndCollectToCollection ();
			// With no images neither list is published, so OtherAttachments stays unset even when
			// non-image attachments exist.
			if (imageAttachments.IsNullOrEmpty ())
			{
				return;
			}

			// Merge runs the save commands of all uncached images concurrently. The lists below
			// are published without waiting for those saves to finish.
			imageAttachments
				.Where (a => a.State != AttachmentState.Cached)
				.Select (s => s.SaveCommand.Execute ())
				.Merge ()
				.Subscribe ();

			// The reactive properties raise change notifications, so they are assigned on the main
			// thread.
			Device.BeginInvokeOnMainThread (() =>
			{
				QuestionImages = imageAttachments;
				OtherAttachments = otherAttachments;
			});
		}

		[Reactive]
		public IReadOnlyCollection<AttachmentVm> QuestionImages { get; private set; }

		[Reactive]
		public IReadOnlyCollection<AttachmentVm> OtherAttachments { get; private set; }
	}
}
