/*
 * Plays a question's audio recording. On activation, it takes the first audio attachment, or a
 * mock MP3 if there is none, and wraps it in an attachment view model. The player's download
 * command is wired to that view model's save command. Once the attachment reaches Cached or a
 * later state, its local cached file is handed to the player as the file to play. Deselecting the
 * question stops a ready player.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Cache;
using SylaLia.V2.Models.Test;
using SylaLia.V2.Services.Media;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.ViewModels.Questions.Answers;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels.Questions
{
	public class AudioQuestion : ParticipatingQuestionItemBase, IAudioQuestion
	{
		/// <summary>
		/// Builds the view model that downloads and caches the chosen attachment.
		/// </summary>
		readonly Func<ExtendedFileInfo, ICacheItemInfo, AttachmentVm> attachmentVmFactory;
		readonly AudioPlayer audioPlayer;

		public AudioQuestion(int number, TestQuestion question, ICacheItemInfo cacheItemInfo,
			AudioPlayer audioPlayer,
			Func<IQuestionItem, ICacheItemInfo, IAnswerParticipatingStrategy> answerStrategyFactory,
			Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory,
			Func<ExtendedFileInfo, ICacheItemInfo, AttachmentVm> attachmentVmFactory)
			: base(number, question, cacheItemInfo, answerStrategyFactory, commentAttachmentsFactory)
		{
			this.audioPlayer = audioPlayer;
			this.attachmentVmFactory = attachmentVmFactory;
		}

		protected override void Activate()
		{
			base.Activate();
			
			ExtendedFileInfo attachment = Info.Attachments?.FirstOrDefault(x =>
				x.Type.IsAudioType());
            
			// With no audio attachment, a mock audio file stands in so the player and download
			// command can still be built.
			if (attachment.IsDefault())
				attachment = ExtendedFileInfo.Mock(FileType.AudioMP3);
			
			var questionAttachmentVm = attachmentVmFactory(attachment, CacheItemInfo);
			// Downloading the recording runs the attachment's save command, exposed to the player
			// as a signal.
			audioPlayer.DownloadCommand = ReactiveCommand.CreateFromObservable(() =>
				questionAttachmentVm.SaveCommand.Execute()
					.ToSignal());
			
			// Assigned after DownloadCommand is set, so anything bound to this property sees a
			// fully wired player.
			AudioPlayer = audioPlayer;

			// Take(1) hands over the file once, at the first state at or past Cached, so later
			// state changes do not query the cache again. The subscription ends with Lifetime.
			questionAttachmentVm.WhenAnyValue(x => x.State)
				.Do(x =>
				{
					logger.Debug("questionAttachmentVm State: {State}", x);
				})
				.Where(x => x >= AttachmentState.Cached)
				.Take(1)
				.SelectMany(x => questionAttachmentVm.GetCachedItem())
				.Do(x =>
				{
					logger.Debug("CACHED ITEM: {Item}", x?.LocalPath);
				})
				.Where(x => !x.IsDefault())
				.Subscribe(file =>
				{
					// Only non-default cached items get here, because default results are filtered
					// out just above.
					AudioPlayer.FileToPlay = file;
				})
				.DisposeWith(Lifetime);
		}
		
		protected override void OnSelectionChanged(bool selected)
		{
			base.OnSelectionChanged(selected);
			
			if (!selected)
			{
				// Playback stops when the question is deselected, but only once the player exists
				// and is ready.
				if (!AudioPlayer.IsDefault() && AudioPlayer.IsReady)
					AudioPlayer.StopCommand.Execute().Subscribe();
			}
		}
		
		[Reactive]
		public AudioPlayer AudioPlayer { get; private set; }
	}
}
