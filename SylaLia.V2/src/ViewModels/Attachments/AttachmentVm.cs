/*
 * View model for a single file attachment that tracks whether the file is intact, being saved,
 * cached or being opened, and drives the save and open operations through the file cache service.
 * The constructor wires reactive pipelines on State: save and open are each enabled by the state,
 * and their results or execution flags write State back. A move into Cached triggers a lookup of
 * the cached entry into FileInfo. ItemTappedCommand picks save or open from the current state.
 * ValidateWith fills the metadata and may mark the attachment Cached at start-up.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Cache;
using SylaLia.V2.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels.Attachments
{
    public class AttachmentVm : ReactiveObject, IDisposable
    {
        private readonly IFileCacheService fileCacheService;
        /// <summary>
        /// Holds the constructor and ValidateWith subscriptions; Dispose releases them all at once.
        /// </summary>
        private readonly CompositeDisposable lifetime = new CompositeDisposable();
        private AttachmentState _state;
        private CachedFileInfo _fileInfo;

        public AttachmentVm(ExtendedFileInfo fileInfo, ICacheItemInfo cacheItemInfo,
            IFileCacheService fileCacheService)
        {
            this.fileCacheService = fileCacheService;

            // Passes only when the pair produced by WhereLastTwo has Item1 below Cached and Item2
            // equal to Cached, then loads the entry by Id off the UI thread and assigns FileInfo
            // on the main thread, so FileInfo refreshes after each save or a positive start-up
            // cache check.
            this.WhenAnyValue(p => p.State)
                .WhereLastTwo(x => x.Item1 < AttachmentState.Cached && x.Item2 == AttachmentState.Cached)
                .DistinctUntilChanged()
                .SelectMany(_ => GetCachedItem())
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(i => FileInfo = i)
                .DisposeWith(this.lifetime);

            // Runs after the pipeline above is subscribed, so a Cached state set by the cache
            // check still triggers the FileInfo load.
            this.ValidateWith(fileInfo);

            // Saving is enabled only while State is below Cached.
            var isntSavedObservable = this
                .WhenAnyValue(p => p.State)
                .Select(s => s < AttachmentState.Cached);

            this.SaveCommand = ReactiveCommand.CreateFromObservable(() => Observable.FromAsync(async () =>
            {
                // State changes before the async save starts, so the UI shows progress at once.
                State = AttachmentState.Saving;
                return await fileCacheService.SaveAsync(fileInfo, cacheItemInfo);
            }, RxApp.TaskpoolScheduler).SubscribeOn(RxApp.TaskpoolScheduler), isntSavedObservable
            .SubscribeOn(RxApp.TaskpoolScheduler)
            .ObserveOn(RxApp.MainThreadScheduler), RxApp.MainThreadScheduler);

            // Failures from both Catch and ThrownExceptions become Error; Error or Cancelled
            // returns to Intact so the user can retry, and any other status marks Cached, which
            // also fires the FileInfo lookup.
            this.SaveCommand.Catch<FileCacheStatus, Exception>(ex =>
                    Observable.Return(FileCacheStatus.Error))
                .Merge(this.SaveCommand.ThrownExceptions.Select(_ => FileCacheStatus.Error))
                .Subscribe(s =>
                {
                    if (s == FileCacheStatus.Error || s == FileCacheStatus.Cancelled)
                        State = AttachmentState.Intact;
                    else
                        State = AttachmentState.Cached;
                })
                .DisposeWith(this.lifetime);

            // Opening is enabled only when State is exactly Cached.
            var isCachedObservable = this
                .WhenAnyValue(p => p.State)
                .Select(s => s == AttachmentState.Cached);

            this.OpenCommand = ReactiveCommand.CreateFromObservable(() => Observable.FromAsync(async () =>
                {
                    // OpenAsync returns a pair; only its first element, an IDisposable, becomes
                    // the command result.
                    var (openTask, _) = await fileCacheService.OpenAsync(fileInfo);
                    return openTask;
                }, RxApp.TaskpoolScheduler).SubscribeOn(RxApp.TaskpoolScheduler), isCachedObservable
                .SubscribeOn(RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler), RxApp.MainThreadScheduler);

            this.OpenCommand.IsExecuting.Where(b => b).Subscribe(_ => State = AttachmentState.Opening);

            // Skip(1) drops the initial false that IsExecuting emits before any run; afterwards
            // State returns to Cached only if nothing else changed it while opening.
            this.OpenCommand.IsExecuting.Where(b => !b).Skip(1).Subscribe(_ =>
            {
                if (State == AttachmentState.Opening)
                    State = AttachmentState.Cached;
            });
            
            // Tapping saves when State is below Cached, opens when Cached, and otherwise completes
            // at once doing nothing; the command itself is always executable.
            ItemTappedCommand = ReactiveCommand.CreateFromObservable(() =>
            {
                if (State < AttachmentState.Cached)
                    return SaveCommand.Execute().Select(_ => Unit.Default);
                if (State == AttachmentState.Cached)
                    return OpenCommand.Execute().Select(_ => Unit.Default);
                return Observable.Return(Unit.Default);
            }, Observable.Return(true), RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// These four are set by ValidateWith and keep their defaults when it gets a default file
        /// info.
        /// </summary>
        public Guid Id { get; private set; }
        public string FileName { get; private set; }
        public int FileSize { get; private set; }
        public FileType Type { get; private set; }

        [Reactive]
        public AttachmentState State
        {
            get => _state;
            private set => this.RaiseAndSetIfChanged(ref _state, value);
        }

        [Reactive]
        public CachedFileInfo FileInfo
        {
            get => _fileInfo;
            private set => this.RaiseAndSetIfChanged(ref _fileInfo, value);
        }

        public ReactiveCommand<Unit, FileCacheStatus> SaveCommand { get; }

        public ReactiveCommand<Unit, IDisposable> OpenCommand { get; }
        public ReactiveCommand<Unit, Unit> ItemTappedCommand { get; }

        /// <summary>
        /// Back at Intact, saving is enabled again, and a later move to Cached reloads FileInfo.
        /// </summary>
        public void ResetToIntact()
        {
            State = AttachmentState.Intact;
        }

        public async Task<string> GetLocalPath()
        {
            var item = await this.fileCacheService.Get(this.Id);
            // A default cache entry gives an empty string, not null.
            return !item.IsDefault() ? item.LocalPath : string.Empty;
        }

        public Task<CachedFileInfo> GetCachedItem() => fileCacheService.Get(this.Id);

        private void ValidateWith(ExtendedFileInfo fileInfo)
        {
            // With a default file info nothing is copied and no cache check runs, so State stays
            // at its default.
            if (fileInfo.IsDefault())
                return;

            Id = fileInfo.Id;
            FileName = fileInfo.OriginalFilename;
            FileSize = fileInfo.FileSize;
            Type = fileInfo.Type;
            // Only a true result moves State to Cached; false leaves it unchanged.
            this.fileCacheService.CheckIfCachedAndValid(fileInfo)
                .ToObservable()
                .Where(x => x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ => State = AttachmentState.Cached)
                .DisposeWith(this.lifetime);
        }

        public void Dispose()
        {
            lifetime.Dispose();
        }
    }
}
