/*
 * Result view of a question whose first audio attachment is played through an injected
 * AudioPlayer. The attachment is wrapped in an AttachmentVm, and its save command becomes the
 * player's download command. Once the attachment is cached, the cached file is handed to the
 * player. Without an audio attachment the constructor returns early and AudioPlayer stays null.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Cache;
using SylaLia.V2.Services.Media;
using SylaLia.V2.Services.OverlayPresenter;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.ViewModels.Questions.Answers;
using SylaLia.V2.ViewModels.Questions.Results;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Unit = System.Reactive.Unit;

namespace SylaLia.V2.ViewModels.Questions
{
    public class AudioQuestionResult : QuestionResultItemBase, IAudioQuestion
    {
        public AudioQuestionResult(int number,
            AppliedTestQuestion appliedQuestion,
            ICacheItemInfo cacheItemInfo,
            AudioPlayer audioPlayer,
            Func<IQuestionResultItem, IAnswerStrategy> answerStrategyFactory,
            Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory,
            Func<ExtendedFileInfo, ICacheItemInfo, AttachmentVm> attachmentVmFactory,
            IOverlayPresenter overlayPresenter,
            Func<IQuestionResultItem, QuestionResultOverlayVm> questionResultOverlayVmFactory)
            : base(number, appliedQuestion, cacheItemInfo, answerStrategyFactory, commentAttachmentsFactory, overlayPresenter, questionResultOverlayVmFactory)
        {
            // FirstSafe picks only the first attachment with an audio type; any further audio
            // attachments are ignored.
            var audio = appliedQuestion.Question.Attachments.FirstSafe(x => x.Type.IsAudioType());
            if (audio.IsDefault())
                return;

            var questionAttachmentVm = attachmentVmFactory(audio, cacheItemInfo);

            AudioPlayer = audioPlayer;
            // The save command's result is mapped to Unit so it fits a command with no output.
            AudioPlayer.DownloadCommand = ReactiveCommand.CreateFromObservable(() => questionAttachmentVm.SaveCommand
                .Execute()
                .Select(_ => Unit.Default));

            // Stop audio playback when the question is no longer selected
            this
                .WhenAnyValue(vm => vm.Selected)
                .Where(x => !x)
                .Select(_ => Unit.Default)
                .InvokeCommand(AudioPlayer.StopCommand)
                .DisposeWith(Lifetime);

            // Produce audio file to play from the cached element
            questionAttachmentVm
               .WhenAnyValue(x => x.State)
               .Where(x => x >= AttachmentState.Cached)
               .SelectMany(x => questionAttachmentVm.GetCachedItem())
               .Where(x => !x.IsDefault())
               .Take(1)
               .Subscribe(file =>
               {
                   // Take(1) ends the stream after the first non-default cached file, so later
                   // states at or above Cached never replace FileToPlay.
                   AudioPlayer.FileToPlay = file;
               })
               .DisposeWith(Lifetime);
        }

        public AudioPlayer AudioPlayer { get; }        
    }
}
