/*
 * Result view of a question whose attachments are split into images and everything else. Images
 * that are not yet cached are downloaded by running their save commands together. Both lists are
 * then published on the main thread so bound views update there. If there are no images, the
 * constructor stops early and both properties stay null, even when other attachments exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Cache;
using SylaLia.V2.Services.OverlayPresenter;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.ViewModels.Questions.Answers;
using SylaLia.V2.ViewModels.Questions.Results;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using Unit = System.Reactive.Unit;

namespace SylaLia.V2.ViewModels.Questions
{
    public class ImageQuestionResult : QuestionResultItemBase, IImageQuestion
    {
        [Reactive]
        public IReadOnlyCollection<AttachmentVm> QuestionImages { get; private set; }

        [Reactive]
        public IReadOnlyCollection<AttachmentVm> OtherAttachments { get; private set; }

        public ImageQuestionResult(int number, 
            AppliedTestQuestion appliedQuestion, 
            Models.ICacheItemInfo cacheItemInfo,            
            Func<IQuestionResultItem, IAnswerStrategy> answerStrategyFactory,
            Func<ICommentAttachmentInfo, Models.ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory,
            Func<ExtendedFileInfo, Models.ICacheItemInfo, AttachmentVm> attachmentVmFactory,
            IOverlayPresenter overlayPresenter,
            Func<IQuestionResultItem, QuestionResultOverlayVm> questionResultOverlayVmFactory) 
            : base(number, appliedQuestion, cacheItemInfo, answerStrategyFactory, commentAttachmentsFactory, overlayPresenter, questionResultOverlayVmFactory)
        {            
            // Each attachment lands in exactly one of the two lists, decided by IsImageType on its
            // type.
            var imageAttachments = QuestionAttachments
                .Attachments
                .Where(a => a.Type.IsImageType())
                .VerifyAndCollectToCollection();

            var otherAttachments = QuestionAttachments
                .Attachments
                .Where(a => !a.Type.IsImageType())
                .VerifyAndCollectToCollection();

            if (imageAttachments.IsNullOrEmpty())
                return;

            // Merge runs all pending saves at once rather than one after another, and the
            // subscription does nothing with their results.
            imageAttachments
                .Where(a => a.State != AttachmentState.Cached)
                .Select(s => s.SaveCommand.Execute())
                .Merge()
                .Subscribe();

            // The assignment is posted to the main thread, so both properties are still null right
            // after the constructor returns.
            Device.BeginInvokeOnMainThread(() =>
            {
                QuestionImages = imageAttachments;
                OtherAttachments = otherAttachments;
            });
        }
    }
}
