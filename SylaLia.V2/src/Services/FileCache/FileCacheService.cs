/*
 * Downloads, stores, opens and removes local copies of remote files, keeping a database index of
 * CachedFileInfo records that point at files on disk. A save picks a path from the owning schedule
 * item's event type and id, writes the bytes through ILocalFileService, then indexes the result;
 * if indexing fails, the written file is deleted again. SaveAsync, SaveLocalAsync and Delete each
 * hold one SemaphoreSlim while they run, so they never overlap one another. Opening looks the file
 * up in the index, checks that it still exists on disk, and then shows an image popup, a PDF
 * viewer or an audio popup according to its type. Wipe empties the folders first and then clears
 * the index.
 */
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Models;
using SylaLia.Plugin.InAppFileViewer;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Cache;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.V2.Services.Media;
using SylaLia.V2.Views.Obsolete;
using ReactiveUI;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SylaLia.V2.Services.FileCache {

    public class FileCacheService : IFileCacheService, IUserResource, IClearableResource
    {

        static readonly string cacheDirectory = FileSystem.CacheDirectory;
        static readonly string documentsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        readonly Serilog.ILogger logger;
        readonly IFileService fileService;
        readonly IDbCache<Guid, CachedFileInfo> filesCache;
        readonly ILocalFileService localFileService;
        readonly Func<CachedFileInfo, AudioPlayerVm> audioPlayerFactory;
        readonly IImageHelper imageHelper;
        /// <summary>
        /// Created with an initial and maximum count of 1, so it acts as an async mutex; every path
        /// that acquires it releases it in a finally block.
        /// </summary>
        readonly SemaphoreSlim cacheLock = new(1, 1);
        /// <summary>
        /// Counts the entries deleted by the current Wipe. Parallel workers increment it through
        /// Interlocked, and its final value is returned.
        /// </summary>
        volatile int _droppedCount = 0;

        /// <summary>
        /// Unknown lives under the platform cache directory; tests, lessons and homework live under
        /// the documents folder. The order matters, because the first entry becomes the default
        /// directory.
        /// </summary>
        static readonly IReadOnlyDictionary<ScheduleEventType, string> cacheDirectories
            = new Dictionary<ScheduleEventType, string>{
                { ScheduleEventType.Unknown, Path.Combine(cacheDirectory, "Misc") },
                { ScheduleEventType.Test,    Path.Combine(documentsDirectory, "Tests") },
                { ScheduleEventType.Lesson,  Path.Combine(documentsDirectory, "Lessons") },
                { ScheduleEventType.Homework, Path.Combine(documentsDirectory, "Homeworks") }
            };

        /// <summary>
        /// The path used by GetTypedFilePath whenever no event-specific folder applies.
        /// </summary>
        static readonly string defaultDirectory = cacheDirectories.FirstOrDefault().Value;


        public FileCacheService(
            IFileService fileService,
            IDbCache<Guid, CachedFileInfo> filesCache,
            ILocalFileService localFileService,
            Func<CachedFileInfo, AudioPlayerVm> audioPlayerFactory,
            IImageHelper imageHelper
        )
        {
            logger = this.Logger();
            this.fileService = fileService;
            this.filesCache = filesCache;
            this.localFileService = localFileService;
            this.audioPlayerFactory = audioPlayerFactory;
            this.imageHelper = imageHelper;

            //initialize directories..
            Observable.For(cacheDirectories, d => Observable.Start(() =>
            {
                // Each folder is created on the task pool and the subscription is fire-and-forget,
                // so the constructor can return before the folders exist. GetTypedFilePath creates
                // its own item folder, and Directory.CreateDirectory also creates any missing
                // parents.
                if (!Directory.Exists(d.Value))
                    Directory.CreateDirectory(d.Value);
            },RxApp.TaskpoolScheduler).SubscribeOn(RxApp.TaskpoolScheduler))
                .Subscribe();
        }

        public bool IsSafeToClean => true;

        /// <summary>
        /// Returns true only when there is both an index entry and a file at its LocalPath.
        /// </summary>
        public async Task<bool> CheckIfCachedAndValid(ExtendedFileInfo fileInfo)
        {
            var file = await Get(fileInfo).ConfigureAwait(false);
            if (file.IsDefault())
                return false;

            // If the entry exists but the file is gone, the entry is dropped. A later SaveAsync
            // then writes the file again instead of reporting AlreadyExists.
            var ret = localFileService.Exists(file);
            if (!ret)
                await filesCache.Remove(file.Id).ConfigureAwait(false);

            return ret;
        }

        public Task<CachedFileInfo> Get(Guid id)
        {
            return filesCache.GetByKeyAsync(id);
        }

        public async Task<CachedFileInfo> Get(StoredFileInfo fileInfo)
        {
            return await filesCache.GetByKeyAsync(fileInfo.Id);
        }

        public async Task<FileCacheStatus> SaveAsync(
            ExtendedFileInfo fileInfo,
            ICacheItemInfo cacheItemInfo,
            CancellationToken ct = default)
        {
            // This check runs before the lock is taken, so an already-cancelled call returns at
            // once without waiting.
            if (ct.IsCancellationRequested)
                return FileCacheStatus.Cancelled;

            if (fileInfo.IsDefault())
                return FileCacheStatus.Error;

            // WaitAsync throws when ct is cancelled during the wait. That case returns outside the
            // try whose finally releases the lock, because the lock was never acquired.
            try
            {
                await cacheLock.WaitAsync(ct);
            }
            catch (OperationCanceledException)
            {
                return FileCacheStatus.Cancelled;
            }
            try
            {
                // Cancellation can arrive just as the lock is granted. Checking again here avoids
                // starting a download.
                ct.ThrowIfCancellationRequested();
                if (await CheckIfCachedAndValid(fileInfo))
                    return FileCacheStatus.AlreadyExists;

                var filePathToWrite = GetTypedFilePath(fileInfo, cacheItemInfo);

                var fileResponse = await fileService.Get(fileInfo.Id, ct);

                var contentStream = await fileResponse.Content.ReadAsStreamAsync();

                // OpenWrite also returns false when it is cancelled, because it deletes the
                // partial file. A cancelled copy therefore reaches the general catch through this
                // exception and yields Error rather than Cancelled.
                if (!(await localFileService.OpenWrite(filePathToWrite, contentStream, ct)))
                    throw new ApplicationException("Can't read response stream");

                // If indexing fails, AddToCache deletes the file just written and throws, which
                // makes the result Error.
                await AddToCache(fileInfo, filePathToWrite);

                return FileCacheStatus.Done;
            }
            catch (OperationCanceledException)
            {
                return FileCacheStatus.Cancelled;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return FileCacheStatus.Error;
            }
            finally
            {
                cacheLock.Release();
            }
        }

        /// <summary>
        /// Stores a stream supplied by the caller instead of downloading one. Unlike SaveAsync,
        /// there is no AlreadyExists check, so a repeat call overwrites the file (FileMode.Create)
        /// and the index entry (AddOrUpdate).
        /// </summary>
        public async Task<FileCacheStatus> SaveLocalAsync(
            StoredFileInfoStream fileInfo,
            ICacheItemInfo cacheItemInfo,
            CancellationToken ct = default)
        {
            if (ct.IsCancellationRequested)
                return FileCacheStatus.Cancelled;

            if (fileInfo.IsDefault())
                return FileCacheStatus.Error;

            try
            {
                await cacheLock.WaitAsync(ct);
            }
            catch (OperationCanceledException)
            {
                return FileCacheStatus.Cancelled;
            }
            try
            {
                ct.ThrowIfCancellationRequested();
                var filePathToWrite = GetTypedFilePath(fileInfo, cacheItemInfo);

                // The stream stays open through the write and the indexing, and is disposed when
                // the method exits.
                await using var stream = fileInfo.Stream();
                
                if (!(await localFileService.OpenWrite(filePathToWrite, stream, ct)))
                    throw new ApplicationException("File has not been stored at local storage!");

                await AddToCache(fileInfo, filePathToWrite);

                return FileCacheStatus.Done;
            }
            catch (OperationCanceledException)
            {
                return FileCacheStatus.Cancelled;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return FileCacheStatus.Error;
            }
            finally
            {
                cacheLock.Release();
            }
        }

        /// <summary>
        /// The picked file is moved, not copied, so its original path no longer holds it
        /// afterwards. Cancellation is checked only at the start, and this method does not take
        /// cacheLock.
        /// </summary>
        public async Task<FileCacheStatus> CopyAndCacheAsync(
            FileResult fileResult,
            ExtendedFileInfo fileInfo,
            ICacheItemInfo cacheItemInfo,
            CancellationToken ct = default)
        {
            if (ct.IsCancellationRequested)
                return FileCacheStatus.Cancelled;

            if (fileResult.IsDefault() || fileInfo.IsDefault())
                return FileCacheStatus.Error;

            try
            {
                if (await CheckIfCachedAndValid(fileInfo)) return FileCacheStatus.AlreadyExists;

                string newFilePath = GetTypedFilePath(fileInfo, cacheItemInfo);

                // Move returns false when the source is missing. File.Move throws if newFilePath
                // already exists; both cases end in Error.
                if (!localFileService.Move(fileResult.FullPath, newFilePath))
                    throw new ApplicationException("File move error");

                await AddToCache(fileInfo, newFilePath);
                return FileCacheStatus.Done;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return FileCacheStatus.Error;
            }
        }

        /// <summary>
        /// The returned disposable is empty unless a PDF viewer was opened. isDataOpened is false
        /// when the entry or its file is missing, when the type is Unknown, or when opening throws.
        /// </summary>
        public async Task<(IDisposable disposable, bool isDataOpened)> OpenAsync(ExtendedFileInfo fileInfo)
        {

            var file = await Get(fileInfo);

            if (file.IsDefault() || file.Type == FileType.Unknown || !localFileService.Exists(file))
                return (Disposable.Empty, false);

            IDisposable disposable = null;
            try
            {
                // A known type with no case below falls through the switch and still returns true
                // with an empty disposable.
                switch (file.Type)
                {
                    case FileType.Png:
                    case FileType.Jpg:
                    case FileType.Gif:
                        await OpenImage(file.LocalPath);
                        break;
                    case FileType.Pdf:
                        // Only the PDF viewer hands back a disposable. The image and audio popups
                        // are pushed onto the popup stack and give nothing to dispose.
                        disposable = FileViewer.OpenPdf(file.LocalPath,file.OriginalFilename);
                        break;
                    case FileType.AudioM4A:
                    case FileType.AudioMP3:
                        await OpenAudioAsync(file);
                        break;
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
                return (Disposable.Empty, false);
            }

            return (disposable ?? Disposable.Empty, true);
        }

        public async Task<FileCacheStatus> Delete(ExtendedFileInfo fileInfo)
        {
            await cacheLock.WaitAsync();
            try
            {
                var cachedInfo = await Get(fileInfo);

                // A missing entry counts as Done, so deleting the same file twice still succeeds.
                if (cachedInfo.IsDefault())
                    return FileCacheStatus.Done;

                // The index entry is removed before the file. If the file deletion then fails, the
                // result is Error even though the entry is already gone.
                if(!(await filesCache.Remove(cachedInfo.Id)))
                    throw new ApplicationException(string.Empty);

                // Delete returns false when the file was already missing from disk, which also
                // yields Error.
                if (!localFileService.Delete(cachedInfo))
                    throw new ApplicationException(string.Empty);

                return FileCacheStatus.Done;
            }
            catch(Exception e)
            {
                logger.Error(e);
                return FileCacheStatus.Error;
            }
            finally
            {
                cacheLock.Release();
            }
            
        }

        /// <summary>
        /// Example: a Lesson item with id &lt;id&gt; and file name notes.pdf gives
        /// Documents/Lessons/&lt;id&gt;/notes.pdf. An Unknown type, a default item or a default id
        /// gives Misc/notes.pdf under the cache directory. The ArgumentException for an empty name
        /// becomes Error in the callers.
        /// </summary>
        static string GetTypedFilePath(StoredFileInfo fileInfo, ICacheItemInfo cacheItemInfo)
        {
            var fileName = fileInfo.GetFileNameWithExtension();

            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentException("StoredFileInfo - file name is empty or file type is unknown!");

            var directoryPathToWrite = defaultDirectory;

            // An event type that is not among the four dictionary keys would make the lookup below
            // throw KeyNotFoundException, which the callers turn into Error.
            if (!cacheItemInfo.IsDefault() &&
                cacheItemInfo.Type.ScheduleEventType != ScheduleEventType.Unknown
                && !cacheItemInfo.Id.IsDefaultStruct())
            {
                //save to subdirectory of special event type
                var path = Path.Combine(cacheDirectories[cacheItemInfo.Type.ScheduleEventType], $"{cacheItemInfo.Id}");
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                directoryPathToWrite = Path.Combine(cacheDirectories[cacheItemInfo.Type.ScheduleEventType], $"{cacheItemInfo.Id}");
            }

            return Path.Combine(directoryPathToWrite, fileName);
        }

        /// <summary>
        /// Both overloads record the final path and the UTC time of caching, set the image aspect
        /// ratio, and hand the record to the shared AddToCache.
        /// </summary>
        async Task AddToCache(ExtendedFileInfo fileInfo, string filePathToWrite)
        {
            var cachedFileInfo = CachedFileInfo.FromExtendedFileInfo(fileInfo, filePathToWrite, DateTime.UtcNow);
            SetImageAspectRatio(cachedFileInfo, filePathToWrite);
            await AddToCache(cachedFileInfo, filePathToWrite);
        }

        async Task AddToCache(StoredFileInfo fileInfo, string filePathToWrite)
        {
            var cachedFileInfo = CachedFileInfo.FromStoredFileInfo(fileInfo, filePathToWrite, DateTime.UtcNow);
            SetImageAspectRatio(cachedFileInfo, filePathToWrite);
            await AddToCache(cachedFileInfo, filePathToWrite);
        }

        void SetImageAspectRatio(CachedFileInfo file, string filePath)
        {
            if (file is null || (!file.Type.IsImageType() && string.IsNullOrWhiteSpace(filePath) && !File.Exists(filePath)))
                return;

            // Only image types get an aspect ratio. For any other type, AspectRatio is left as
            // CachedFileInfo produced it.
            if (!file.Type.IsImageType())
                return;

            var aspectRatio = imageHelper.GetAspectRatio(filePath);

            // When the helper returns 0, the ratio falls back to 4/3 ≈ 1.333 instead of being
            // stored as zero.
            file.AspectRatio = aspectRatio == 0 ? 4d / 3d : aspectRatio; 
        }

        async Task AddToCache(CachedFileInfo cachedFileInfo, string filePathToWrite)
        {
            // When AddOrUpdate returns false, the file just written is deleted so that no
            // unindexed file stays on disk. The exception then turns into Error in the calling
            // save method.
            if (!await filesCache.AddOrUpdate(cachedFileInfo))
            {
                localFileService.Delete(cachedFileInfo);
                throw new ApplicationException("File not added to files cache");
            }
        }

        async Task OpenImage(string path)
            => await
            PopupNavigation.Instance.PushAsync(
                new FullScreenImagePopup
                {
                    Url = path
                });

        async Task OpenAudioAsync(CachedFileInfo file)
            =>  await
            PopupNavigation.Instance.PushAsync(
                new AudioPlayerPopup
                {
                    BindingContext = audioPlayerFactory(file)
                }
            );


        /// <summary>
        /// Each file and subfolder directly inside the four cache folders is deleted in parallel,
        /// then the whole index is cleared. The count of deleted entries is returned; for example,
        /// Lessons with two item folders plus Misc with three files gives 5.
        /// </summary>
        public async Task<int> Wipe()
        {
            _droppedCount = 0;

            //First clean the directory and than clean the cache index!

            await Task.Run(() =>
            {
                try
                {
                    Parallel.ForEach(
                        cacheDirectories.SelectMany(p => {
                            DirectoryInfo d = new DirectoryInfo(p.Value);

                            return d.EnumerateDirectories()
                                    .Select(sub => (sub as FileSystemInfo))
                                    .Concat(d.EnumerateFiles().Select(f => (f as FileSystemInfo)));
                            })
                        , (i) =>
                        {
                            // Subfolders are deleted recursively, so one item folder counts once
                            // no matter how many files it held.
                            var dir = i as DirectoryInfo;
                            if (dir != null)
                                dir.Delete(true);
                            else
                                i.Delete();

                            Interlocked.Increment(ref _droppedCount);
                        });

                }
                catch (Exception e)
                {
                    // Failures from Parallel.ForEach arrive here wrapped in an AggregateException
                    // and are only logged. The index is still cleared, and the count covers only
                    // the deletions that finished.
                    logger.Error(e);
                }
            });

            await filesCache.RemoveAll();
            logger.Information("Wiped {Count} file caches", _droppedCount);

            return _droppedCount;
        }
    }
}
