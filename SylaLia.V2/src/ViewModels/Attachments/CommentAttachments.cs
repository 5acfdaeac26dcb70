/*
 * Holds a comment and its file attachments for display in an overlay, and can download every
 * attachment into the cache. The constructor keeps the comment and wraps each attachment that is
 * not a stored file in an AttachmentVm. It derives the overall State from the states of those
 * items. Streams built from Comment, Attachments and State enable the popup and download commands
 * and feed NeedDownloadAttachments, whose subscription Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Cache;
using SylaLia.V2.Services.OverlayPresenter;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;

namespace SylaLia.V2.ViewModels.Attachments
{
    public class CommentAttachments : BaseOverlayVm, ICommentAttachments
    {
        public CommentAttachments(ICommentAttachmentInfo info, ICacheItemInfo cacheItemInfo,
            Func<ExtendedFileInfo, ICacheItemInfo, AttachmentVm> attachmentVmFactory,
            IOverlayPresenter overlayPresenter)
        {
            State = AttachmentState.Intact;
            if (!info.IsDefault())
            {
                Comment = info.Comment;
                if (info.Attachments.NotNullAndAny())
                {
                    // Attachments stays null when the info is default or lists no attachments, and
                    // later code checks for null before using it.
                    Attachments = info.Attachments
                        .Where(a => a.Type != FileType.StoredFile)
                        .Select(f => attachmentVmFactory(f, cacheItemInfo))
                        .VerifyAndCollectToCollection();
                    Attachments
                        .AsObservableChangeSet()
                        .WhenPropertyChanged(vm => vm.State)
                        .Subscribe(pv =>
                        {
                            // The aggregate is recomputed on each item state change except a
                            // change to Opening. All Cached gives Cached; otherwise any Saving
                            // gives Saving; otherwise Intact. For example, item states Cached,
                            // Saving and Intact give Saving.
                            if (pv.Value == AttachmentState.Opening) return;
                            var all = Attachments;
                            if (all.All(a => a.State == AttachmentState.Cached))
                            {
                                State = AttachmentState.Cached;
                                return;
                            }
                            if (all.Any(a => a.State == AttachmentState.Saving))
                            {
                                State = AttachmentState.Saving;
                                return;
                            }
                            State = AttachmentState.Intact;
                        });
                }
            }

            var hasAttachmentsObs = this.WhenAnyValue(p => p.Attachments).Select(a => a.NotNullAndAny());
            var commentOrAttachmentsObs = Observable.CombineLatest(
                this.WhenAnyValue(p => p.Comment).Select(s => !string.IsNullOrEmpty(s)),
                hasAttachmentsObs,
                (hasComment, hasAttachments) => hasComment || hasAttachments);

            // Computed once from the constructor's values, unlike the popup command's enabling
            // stream, which follows later changes.
            HasContent = !string.IsNullOrEmpty(Comment) || Attachments.NotNullAndAny();
            // The command parameter is ignored. The overlay presenter is handed this same instance
            // to show, and the command can run only while there is a non-empty comment or at least
            // one attachment.
            ShowCommentAttachmentsPopupCommand = ReactiveCommand.CreateFromTask<CommentAttachmentsType, Unit>(async _ =>
            {
                await overlayPresenter.Show(() => Task.FromResult(this));
                return Unit.Default;
            }, commentOrAttachmentsObs, RxApp.MainThreadScheduler);

            var needDownloadAttachmentsObs =
                Observable.CombineLatest(
                        this.WhenAnyValue(p => p.State).StartWith(State).Select(s => s < AttachmentState.Cached),
                        hasAttachmentsObs,
                        (notCached, hasAttachments) => notCached && hasAttachments);

            DownloadAttachmentsCommand = ReactiveCommand.CreateFromObservable(
                () =>
                {
                    // With no attachments, the command finishes at once with a single unit.
                    if (Attachments.IsNullOrEmpty()) return Observable.Return(Unit.Default);
                    // Each attachment's SaveCommand runs in reverse list order, and the runs are
                    // merged so they proceed together. A failing save resets only that attachment
                    // to Intact and becomes an Error result, so the other downloads carry on.
                    return Observable
                        .Merge(Attachments.Reverse().Select(a => a.SaveCommand.Execute()
                            .Catch<FileCacheStatus, Exception>(ex =>
                            {
                                a.ResetToIntact();
                                return Observable.Return(FileCacheStatus.Error);
                            })
                            .Select(_ => Unit.Default)))
                        .Catch<Unit, Exception>(ex =>
                        {
                            State = AttachmentState.Intact;
                            // can't do anything here
                            return Observable.Return(Unit.Default);
                        })
                        .SubscribeOn(RxApp.TaskpoolScheduler);
                },
                needDownloadAttachmentsObs
                    .SubscribeOn(RxApp.TaskpoolScheduler)
                    .ObserveOn(RxApp.MainThreadScheduler),
                RxApp.MainThreadScheduler);
            // Errors that still reach ThrownExceptions are logged and also reset State to Intact.
            DownloadAttachmentsCommand.ThrownExceptions
                .Subscribe(ex =>
                {
                    State = AttachmentState.Intact;
                    Log.Logger.Error(ex);
                });


            // Updates to NeedDownloadAttachments are delivered on the main thread.
            needDownloadAttachmentsObs
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, x => x.NeedDownloadAttachments)
                .DisposeWith(lifetime);
        }

        [Reactive] public AttachmentState State { get; private set; }

        [Reactive] public string Comment { get; private set; }

        [Reactive] public IReadOnlyCollection<AttachmentVm> Attachments { get; private set; }

        [ObservableAsProperty]
        public bool NeedDownloadAttachments { get; }

        public bool HasContent { get; }

        public ReactiveCommand<CommentAttachmentsType, Unit> ShowCommentAttachmentsPopupCommand { get; }

        public ReactiveCommand<Unit, Unit> DownloadAttachmentsCommand { get; }

        readonly CompositeDisposable lifetime = new CompositeDisposable();

        public void Dispose()
        {
            lifetime?.Dispose();
            Log.Logger.Warning($"{nameof(CommentAttachments)} is disposed");
        }
    }
}
