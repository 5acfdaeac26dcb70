/*
 * View model for a single attachment. It either uploads a local file stream or wraps a file that
 * is already remote, then saves the file into the local cache. Every command is gated on `State`,
 * and the upload and save steps move it forward, so the UI reads progress from that one property.
 * With the stream constructor, the submit runs automatically shortly after construction. The flow
 * is: upload, record `RemoteFileInfo`, then `LoadFile`, which ends in `Cached` or `Submitted`.
 * `Dispose` releases handles from opened files.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Cache;
using SylaLia.V2.Services;
using SylaLia.V2.Services.FileUpload;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using RxApp = ReactiveUI.RxApp;
using Serilog;

namespace SylaLia.V2.ViewModels.Attachments
{
    public class SubmitAttachmentVm : ReactiveObject, IDisposable
    {
        #region Services
        private readonly ILogger logger;
        private readonly IFileCacheService fileCacheService;
        #endregion

        #region Fields
        private readonly CompositeDisposable lifetime = new CompositeDisposable();
        #endregion

        public SubmitAttachmentVm(
            StoredFileInfoStream fileInfoStream,
            ICacheItemInfo cacheItemInfo,
            IFileUploadService fileUploadService,
            IFileCacheService fileCacheService)
            : this(fileCacheService, cacheItemInfo)
        {
            // Submit can run only while `State` sorts before `Cached` in the enum's order. This
            // relies on the declaration order of `SubmitAttachmentState`. `StartWith` supplies
            // `Intact` so the command has a can-execute value from the start.
            var delaySubmitingState = this
                .WhenAnyValue(p => p.State)
                .StartWith(new[] { SubmitAttachmentState.Intact })
                .Select(s => s < SubmitAttachmentState.Cached);

            // Upload runs on the task pool. `TakeUntil(DeleteCommand)` ends a running submit as
            // soon as a delete produces a result.
            SubmitCommand = ReactiveCommand
                .CreateFromObservable(
                    () => Observable
                        .FromAsync(async ct =>
                        {
                            logger.Debug($"{nameof(SubmitCommand)} Execution");

                            // These defaults cover a repeat run when the upload has already
                            // finished. In that case the upload block is skipped and only the
                            // cache save is retried, using the recorded `RemoteFileInfo`.
                            var status = FileUploadStatus.Done;
                            var uploadedFileInfo = RemoteFileInfo;

                            if (State < SubmitAttachmentState.Submitted)
                            {
                                State = SubmitAttachmentState.Submitting;

                                await Task.Delay(50).ConfigureAwait(false); // render state to UI.
                                (status, uploadedFileInfo) = await fileUploadService
                                    .UploadFile(fileInfoStream, ct)
                                    .ConfigureAwait(false);

                                // A default upload status counts as failure. It sets
                                // `SubmitError`, which a tap can retry, and skips caching.
                                if (status == default(FileUploadStatus))
                                {
                                    State = SubmitAttachmentState.SubmitError;
                                    return (status, uploadedFileInfo);
                                }

                                // On cancellation, the method returns before recording remote info
                                // or saving anything.
                                if (ct.IsCancellationRequested)
                                    return (status, uploadedFileInfo);
                            }

                            // The remote info is stored on both the view model and the stream
                            // before saving, so `LoadFile` and later delete or open calls see it.
                            RemoteFileInfo = uploadedFileInfo;
                            fileInfoStream.SetRemoteInfoFrom(uploadedFileInfo);
                            // `LoadFile` sets `Saving`, then `Cached` on success or `Submitted` on
                            // failure.
                            await LoadFile(cacheItemInfo, fileInfoStream, ct);

                            return (status, uploadedFileInfo);
                        }, RxApp.TaskpoolScheduler)
                        .SubscribeOn(RxApp.TaskpoolScheduler)
                        .TakeUntil(DeleteCommand),
                    delaySubmitingState
                        .SubscribeOn(RxApp.TaskpoolScheduler)
                        .ObserveOn(RxApp.MainThreadScheduler),
                    RxApp.TaskpoolScheduler);

            // The stream is passed as a `StoredFileInfo` to fill `FileName` and `Type`.
            ValidateWith(fileInfoStream);

            // Triggers the first submit 300 ms after construction. `InvokeCommand` respects the
            // command's can-execute state.
            Observable
                .Timer(TimeSpan.FromMilliseconds(300), RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.TaskpoolScheduler)
                .Select(_ => Unit.Default)
                .InvokeCommand(SubmitCommand);
        }

        /// <summary>
        /// Constructor for a file that is already uploaded. No `SubmitCommand` is created here, and
        /// it starts as `Cached`, so Open and Delete are available at once.
        /// </summary>
        public SubmitAttachmentVm(
            ExtendedFileInfo remoteFileInfo,
            ICacheItemInfo cacheItemInfo,
            IFileCacheService fileCacheService)
            : this(fileCacheService, cacheItemInfo)
        {
            ValidateWith(remoteFileInfo);
            RemoteFileInfo = remoteFileInfo;

            State = SubmitAttachmentState.Cached;
        }

        /// <summary>
        /// Shared setup run before either public constructor body. It stores the cache service and
        /// builds the tap, open and delete commands. The tap lambda reads `SubmitCommand` only when
        /// it executes, after the public constructor has assigned it.
        /// </summary>
        private SubmitAttachmentVm(IFileCacheService fileCacheService, ICacheItemInfo cacheItemInfo)
        {
            this.fileCacheService = fileCacheService;
            logger = LoggerEx.Logger(this);

            ItemTappedCommand = ReactiveCommand
                .CreateFromTask(async () =>
                {
                    // Intact and SubmitError retry the upload, and Submitted retries the local save.
                    // Cached opens the file. Submitting and Saving ignore the tap.
                    if (State == SubmitAttachmentState.Intact 
                        || State == SubmitAttachmentState.SubmitError
                        || State == SubmitAttachmentState.Submitted)
                    {
                        await SubmitCommand.Execute();
                        return;
                    }

                    if (State == SubmitAttachmentState.Cached)
                    {
                        await OpenCommand.Execute();
                        return;
                    }
                });

            // A file can only be opened once it is Cached.
            var canOpen = this
                .WhenAnyValue(p => p.State)
                .Select(s => s == SubmitAttachmentState.Cached)
                .SubscribeOn(RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler);
            OpenCommand = ReactiveCommand
                .CreateFromTask(async () => { await OpenFile(); }, canOpen, RxApp.MainThreadScheduler);

            // Delete is blocked while `Saving` or `Submitted`, which are the states where a cache
            // write is in progress or pending retry.
            var canDelete = this
                .WhenAnyValue(p => p.State)
                .Select(s => s == SubmitAttachmentState.Intact
                             || s == SubmitAttachmentState.Submitting
                             || s == SubmitAttachmentState.SubmitError
                             || s == SubmitAttachmentState.Cached)
                .SubscribeOn(RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler);
            // Emits this view model when there is nothing remote to remove or when the cache
            // delete reports `Done`, and null otherwise. A non-null result tells callers the item
            // can go.
            DeleteCommand = ReactiveCommand
                .CreateFromObservable(
                    () => Observable
                        .FromAsync(async ct =>
                        {
                            // With no remote info recorded, nothing was cached, so the item can be
                            // removed directly.
                            if (RemoteFileInfo.IsDefault())
                                return this;

                            return await fileCacheService.Delete(RemoteFileInfo) == FileCacheStatus.Done
                                ? this
                                : null;
                        }, RxApp.TaskpoolScheduler)
                        .SubscribeOn(RxApp.TaskpoolScheduler), canDelete, RxApp.MainThreadScheduler);
        }

        #region Exposed Properties

        /// <summary>
        /// Set only by `ValidateWith`. It stays null when the given info is default.
        /// </summary>
        public string FileName { get; private set; }

        public FileType Type { get; private set; }

        /// <summary>
        /// Reactive, so `WhenAnyValue` gates pick up changes. It is written from task-pool code in
        /// submit and `LoadFile`.
        /// </summary>
        [Reactive] public SubmitAttachmentState State { get; private set; }

        [Reactive] public ExtendedFileInfo RemoteFileInfo { get; private set; }

        public ReactiveCommand<Unit, (FileUploadStatus, ExtendedFileInfo)> SubmitCommand { get; }

        public ReactiveCommand<Unit, SubmitAttachmentVm> DeleteCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenCommand { get; }

        public ReactiveCommand<Unit, Unit> ItemTappedCommand { get; }
        #endregion

        #region Exposed Methods

        /// <summary>
        /// bind <see cref="FileName"/> and <see cref="Type"/> with given <see cref="StoredFileInfo"/>.
        /// </summary>
        private void ValidateWith(StoredFileInfo fileInfoData)
        {
            // A default input only logs a warning and leaves `FileName` and `Type` unset.
            if (fileInfoData.IsDefault())
            {
                logger.Warning("fileInfoData is null");
                return;
            }

            FileName = fileInfoData.OriginalFilename;
            Type = fileInfoData.Type;
        }

        /// <summary>
        /// run open file from caching service and handing over remote file info.
        /// </summary>
        private async Task<bool> OpenFile()
        {
            // The disposable returned by the open call is kept in `lifetime` until `Dispose`.
            // `OpenCommand` ignores the returned status.
            var (disposable, status) = await fileCacheService.OpenAsync(RemoteFileInfo);
            lifetime.Add(disposable);

            return status;
        }

        private async Task LoadFile(ICacheItemInfo cacheItemInfo, StoredFileInfo file, CancellationToken ct)
        {
            // `Saving` disables delete and makes taps do nothing until the save ends.
            State = SubmitAttachmentState.Saving;
            try
            {
                // The runtime type selects the save: an `ExtendedFileInfo` uses `SaveAsync`, a
                // stream uses `SaveLocalAsync`. A null file reaches the discard arm and its
                // exception is caught below.
                var status = file switch
                {
                    ExtendedFileInfo ef => await fileCacheService.SaveAsync(ef, cacheItemInfo, ct),
                    StoredFileInfoStream es => await fileCacheService.SaveLocalAsync(es, cacheItemInfo, ct),
                    _ => throw new ArgumentException("Unknown file type: " + file?.GetType().Name)
                };

                // A default or cancelled save falls back to `Submitted`. A later tap then reruns
                // submit, which skips the upload and retries only this save.
                if (status == default(FileCacheStatus) || status == FileCacheStatus.Cancelled)
                {
                    State = SubmitAttachmentState.Submitted;
                    return;
                }

                State = SubmitAttachmentState.Cached;
            }
            catch (Exception ex)
            {
                // Any exception from the save is treated like a failed save, so only the local
                // save is retried.
                LoggerEx.Error(logger, ex, nameof(LoadFile));
                State = SubmitAttachmentState.Submitted;
            }
        }

        public void Dispose()
        {
            // Disposing `lifetime` releases every file opened through `OpenFile`. `SubmitCommand`
            // is null-checked because the remote-file constructor never creates it.
            lifetime.Dispose();
            SubmitCommand?.Dispose();

            logger.Information("is disposed");
        }

        #endregion
    }
}
