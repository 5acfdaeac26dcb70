/*
 * Attachment creator that asks the user whether to take an image from the gallery, the camera or,
 * for attachment-type questions, a PDF file, and turns the picked bytes into a named file record.
 * AddAttachmentCommand guards against overlapping runs with IsBusy, calls CreateAttachment, and
 * swallows errors as a null result. ResultObservable republishes only the non-default results,
 * cast to the stream type. Dispose cancels any picks still running through the cancellation tokens
 * kept in the lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.Services.Media;
using SylaLia.V2.ViewModels.Questions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;

namespace SylaLia.V2.ViewModels.Attachments
{
    public class FileAttachmentCreator : ReactiveObject, IAttachmentCreator
    {
        private readonly ISubmitUnitInfo submitUnit;
        private readonly IDialogService _dialogService;
        private readonly IMediaService _mediaService;
        private readonly CompositeDisposable _lifetime = new CompositeDisposable();
        private bool _isBusy;
        /// <summary>
        /// Sequence number put into generated file names; starts at 1 and grows only after a pick
        /// yields bytes, so a cancelled pick reuses the number.
        /// </summary>
        private int _initialCount = 1;

        public FileAttachmentCreator(ISubmitUnitInfo submitUnit, IMediaService mediaService, IDialogService dialogService)
        {
            this.submitUnit = submitUnit;
            _dialogService = dialogService;
            _mediaService = mediaService;

            // The command is disabled while a run is in progress; the check inside the task covers
            // a call that slips past this.
            var canOperate = this.WhenAnyValue(p => p.IsBusy).Select(a => !a).ObserveOn(RxApp.MainThreadScheduler);

            this.AddAttachmentCommand =
                ReactiveCommand.CreateFromTask(async () =>
                {
                    if (IsBusy) return null;

                    IsBusy = true;
                    Serilog.Log.Logger.Debug("AddAttachmentCommand started");

                    try
                    {
                        // Each run adds a new cancellation source to the lifetime, so disposing
                        // the creator cancels the media calls still pending.
                        var cts = new CancellationDisposable().DisposeWith(_lifetime);
                        return await CreateAttachment(submitUnit, cts.Token);
                    }
                    catch (Exception exception)
                    {
                        // Any exception is logged and turned into a null result, so
                        // ResultObservable sees nothing and the command does not fault.
                        Serilog.Log.Logger.Error(exception, "AddAttachmentCommand error");
                        return null;
                    }
                    finally
                    {
                        Serilog.Log.Logger.Debug("AddAttachmentCommand stopped");
                        IsBusy = false;
                    }
                }, canOperate);

            // Null results from a cancel, empty pick or error are dropped before the cast.
            this.ResultObservable = this.AddAttachmentCommand
                .Where(x => !x.IsDefault())
                .Select(x => (StoredFileInfoStream) x);
        }

        private async Task<StoredFileInfoData> CreateAttachment(ISubmitUnitInfo unit, CancellationToken ct)
        {
            // Each option pairs a localized label with a function that starts the matching media
            // call using the shared token.
            var options = new List<KeyValuePair<string, Func<Task<(byte[] Bytes, FileType FileType)>>>>
                (new[]
                {
                    new KeyValuePair<string, Func<Task<(byte[] Bytes, FileType FileType)>>>(
                        Localize.Gallery, () => _mediaService.PickImage(ct)),
                    new KeyValuePair<string, Func<Task<(byte[] Bytes, FileType FileType)>>>(Localize.Camera,
                        () => _mediaService.GetJpgFromInAppCamera(ct)),
                });

            // PDF picking is offered only for Attachment-type questions; the others get gallery and
            // camera only.
            if (unit.SubmitType == SubmitType.Attachment)
            {
                options.Add(new KeyValuePair<string, Func<Task<(byte[] Bytes, FileType FileType)>>>(
                    Localize.PickFromFiles,
                    () => _mediaService.PickFile(new[] {FilePickerFileType.Pdf}, ct)));
            }

            // The sheet yields the task of the chosen option, or a default value when the user
            // cancels.
            var r = await _dialogService.DisplayActionSheet(
                Localize.ChooseTheWay, Localize.Cancel, default, options.ToArray());
            if (r.IsDefault()) return null;

            var (bytes, fileType) = await r;

            // An empty or null pick yields no attachment, after a short pause.
            if (bytes.IsNullOrEmpty())
            {
                await Task.Delay(100);
                return null;
            }

            // Example: with prefix "Q1" the first pick is named "Q1_A1_" followed by a new GUID
            // and the extension for the file type; the next pick uses A2.
            var name = $"{unit.FilePrefix}_A{_initialCount}_{Guid.NewGuid()}";
            ++_initialCount;
            var extension = fileType.GetExtension();

            return new StoredFileInfoData
            {
                OriginalFilename = name + extension,
                OriginalExtension = extension,
                ContentType = fileType.GetContentType(),
                Bytes = bytes
            };
        }

        /// <summary>
        /// No setup or cleanup is needed here, so both return empty results.
        /// </summary>
        public IDisposable Activate()
        {
            return Disposable.Empty;
        }

        public IObservable<StoredFileInfoStream> ResultObservable { get; }

        public Task PerformCleanup()
        {
            return Task.CompletedTask;
        }

        public ReactiveCommand<Unit, StoredFileInfoData> AddAttachmentCommand { get; }

        [Reactive]
        public bool IsBusy
        {
            get => _isBusy;
            private set => this.RaiseAndSetIfChanged(ref _isBusy, value);
        }

        public void Dispose()
        {
            _lifetime.Dispose();
        }
    }
}
