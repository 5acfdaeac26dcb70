/*
 * Builds the view models for the files submitted as the answer to a finished photo or attachment
 * question, and reports whether there are any. All the work happens once, in the constructor. The
 * factory is stored first. ValidateWith then turns each submitted file, together with the cache
 * info, into an AttachmentVm. Attachments and HasContent are set only there, so they never change
 * afterwards. Dispose releases the lifetime container and logs the disposal.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;
using SylaLia.V2.ViewModels.Attachments;
using DynamicData;
using ReactiveUI.Fody.Helpers;
using Serilog.Extensions.Logging;

#endregion using && namespace

namespace SylaLia.V2.ViewModels.Questions.Answers
{
	public class AttachmentsAnswerResultStrategy: AnswerStrategyBase, IAttachmentsAnswerStrategy
	{
		private readonly Func<ExtendedFileInfo, ICacheItemInfo, AttachmentVm> attachmentVmFactory;
		private readonly CompositeDisposable lifetime = new CompositeDisposable ();

		public AttachmentsAnswerResultStrategy (IQuestionResultItem questionResult, ICacheItemInfo cacheItemInfo, Func<ExtendedFileInfo, ICacheItemInfo, AttachmentVm> attachmentVmFactory)
		{
			// The factory must be assigned before ValidateWith runs, because ValidateWith calls it
			// for each submitted file.
			this.attachmentVmFactory = attachmentVmFactory;
			ValidateWith (questionResult, cacheItemInfo);
		}

		/// <summary>
		/// Null, not empty, when the result is default, the answer type is neither photo nor
		/// attachment, or no files were submitted.
		/// </summary>
		public IReadOnlyCollection<AttachmentVm> Attachments { get; private set; }

		[Reactive]
		public bool HasContent { get; private set; }

		private void ValidateWith (IQuestionResultItem questionResult, ICacheItemInfo cacheItemInfo)
		{
			// Returning here skips the HasContent assignment, so it keeps the bool default of
			// false.
			if (questionResult.IsDefault () || questionResult.AppliedQuestion.IsDefault ())
			{
				return;
			}

			// Only these two answer types build view models; for any other type Attachments stays
			// null.
			if (questionResult.AppliedQuestion.Question.AnswerType == TestAnswerType.Photo ||
			    questionResult.AppliedQuestion.Question.AnswerType == TestAnswerType.Attachment)
			{
				if (questionResult.AppliedQuestion.SubmittedAttachments.NotNullAndAny ())
				{
					Attachments = questionResult.AppliedQuestion.SubmittedAttachments
						.Select (fileInfo => attachmentVmFactory (fileInfo, cacheItemInfo))
						.VerifyAndCollectToCollection ();
				}
			}

			HasContent = Attachments.NotNullAndAny ();
		}
		
		public void Dispose ()
		{
			lifetime?.Dispose ();
			this.Logger ().Information ("is disposed");
		}
	}
}
