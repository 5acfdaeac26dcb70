/*
 * Backs the details screen of one test. Each activation loads the grade (skipped for mock tests)
 * and the full test data through initHelper, and passes that data to ValidateWith, which stores
 * it, rebuilds the teacher attachments, flags unusable question sets and works out the file list
 * and cache state. StartCommand requests permissions and then joins the classroom through a
 * maintainer created on each run. ContinueCommand only re-runs StartCommand.
 * DownloadTestFilesCommand saves the gathered files and teacher attachments, and marks the item
 * cached when no save failed. Deactivation signals enterToBackground, which cuts off a download
 * that is still running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Helpers;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Cache;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.V2.Services.Permissions;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.ViewModels.Classroom;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels
{
    public class ContinuableTestDetailsVm : FactoryVm
    {
        /// <summary>
        /// Null until ValidateWith gathers files for usable data; until then
        /// DownloadTestFilesCommand does nothing.
        /// </summary>
        private List<ExtendedFileInfo> testFiles;
        private readonly IGradeService gradeService;
        private readonly ITestService testsService;
        private readonly Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory;

        /// <summary>
        /// Holds the maintainer from the last start, so the next start can dispose it before
        /// creating another.
        /// </summary>
        private IDisposable classroomScopeLifetime;
        /// <summary>
        /// Fired by the activation disposable; the download pipeline's TakeUntil ends on it.
        /// </summary>
        private ISubject<Unit> enterToBackground = new Subject<Unit>();

        public ContinuableTestDetailsVm(TestItemVm item,
            Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory,
            Func<IScheduleStatusItem, IClassroomMaintainer> classroomMaintainerFactory,
            ITestService testsService,
            IGradeService gradeService,
            IPermissionsService permissionsService,
            IDbCache<Guid, TestStatusPlain> testStatusCache,
            IFileCacheService fileCacheService,
            InitHelper initHelper,
            IScopeDisposer scopeDisposer)
        {
            Item = item;
            this.commentAttachmentsFactory = commentAttachmentsFactory;
            this.testsService = testsService;
            this.gradeService = gradeService;

            Lifetime.Add(scopeDisposer);

            // COMMANDS
            IObservable<bool> startIsOnTime = this.Item.CanJoinObservable
                .SubscribeOn(RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler);
            // Can execute only while Item.CanJoinObservable last reported true.
            StartCommand = ReactiveCommand.CreateFromTask(async () =>
                {
                    Logger.Information("StartCommand Start");

                    // Disposing the previous maintainer first means repeated starts never keep two
                    // maintainers alive through this field.
                    classroomScopeLifetime?.Dispose();
                    classroomScopeLifetime = null;

                    // If the activation request has not delivered data yet, it falls back to
                    // item.Data; otherwise the loaded data is pushed into the item.
                    if (Data.IsDefault())
                    {
                        Logger.Warning("Data was not refreshed!");
                        Data = item.Data;
                    }
                    else
                    {
                        item.ValidateWith(Data);
                    }

                    var classroomMaintainer = classroomMaintainerFactory?.Invoke(item);
                    // A null factory or a default maintainer ends the command here, without
                    // requesting permissions or joining.
                    if (classroomMaintainer.IsDefault()) return;
                    classroomScopeLifetime = classroomMaintainer;
                    // Also tied to Lifetime, so it is disposed with the view model if no later
                    // start replaces it.
                    classroomMaintainer.DisposeWith(Lifetime);

                    // Permissions are awaited before the join request is issued.
                    await Data.RequestMandatoryPermissions(permissionsService);

                    classroomMaintainer.RequestJoinCommand.ExecuteSafe(Unit.Default);
                    // Keeps the command in its executing state for 1250 ms after the join request.
                    await Task.Delay(1250);
                },
                startIsOnTime,
                RxApp.MainThreadScheduler);

            // Continuing is enabled only while ParticipateState is CanContinue.
            var continueIsOnTime = this.WhenAnyValue(p => p.Item.Status.ParticipateState)
                .Select(s => s == ParticipateState.CanContinue)
                .SubscribeOn(RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler);
            ContinueCommand = ReactiveCommand.CreateFromObservable(
                () => StartCommand.Execute(),
                continueIsOnTime,
                RxApp.MainThreadScheduler);

            // Downloading is enabled only in the NotNecessary or Pending cache states.
            var needSaveObservable = this.WhenAnyValue(x => x.Item.Status.CacheState)
                .Select(x => x == CacheState.NotNecessary || x == CacheState.Pending);
            DownloadTestFilesCommand = ReactiveCommand.CreateFromObservable(
                () => Observable
                    .FromAsync(async ct =>
                    {
                        // Both are set by ValidateWith, so there is nothing to save before test
                        // data has loaded.
                        if (testFiles == null || TeacherAttachments == null)
                        {
                            return;
                        }

                        // Select is lazy, so the SaveAsync calls only start when Task.WhenAll
                        // enumerates them, which is after the teacher attachments have been
                        // awaited.
                        var saveTasks = testFiles.Select(f => fileCacheService.SaveAsync(f, Item, ct));

                        // Teacher attachments are fetched only when they have content and are not
                        // already cached.
                        if (TeacherAttachments.State != AttachmentState.Cached && TeacherAttachments.HasContent)
                        {
                            await TeacherAttachments.DownloadAttachmentsCommand.Execute();
                        }

                        var results = await Task.WhenAll(saveTasks);
                        // For example, results Cached, Cached, Error give false, and the cache
                        // state stays unchanged; statuses other than Error and Cancelled count as
                        // success.
                        var areAllCached =
                            results.All(s => s != FileCacheStatus.Error && s != FileCacheStatus.Cancelled);
                        if (areAllCached)
                        {
                            Item.Status.CacheState = CacheState.Cached;
                            // Persists the updated status through the explicit TestStatusPlain
                            // conversion.
                            await testStatusCache.AddOrUpdate((TestStatusPlain)Item);
                        }
                    })
                    .TakeUntil(enterToBackground)
                    .SubscribeOn(RxApp.TaskpoolScheduler),
                needSaveObservable);

            // IsFilesDownloading mirrors whether the download command is running.
            DownloadTestFilesCommand.IsExecuting
                .ToPropertyEx(this, x => x.IsFilesDownloading);

            this.WhenActivated(d =>
            {
                Logger.Debug("{Status}", Item.Status);

                // Mock tests have no grade, so no grade request is made for them.
                if (!Item.Type.Is(CommonScheduleType.Mock))
                {
                    // Runs on the task pool and assigns Grade when done; Grade can be null, see
                    // GetGrade.
                    initHelper.Setup(() => GetGrade(Item), grade => Grade = grade, () => { }, RxApp.TaskpoolScheduler);
                }

                // The full test is fetched on every activation, and this setup is disposed when
                // the activation ends.
                initHelper.Setup(
                    () => RequestAsync(() => testsService.Get(Item.Id)),
                    async testData =>
                    {
                        Logger.Debug("{Status}", Item.Status);

                        // Null data is only logged, so Data, the attachments and the cache state
                        // keep their previous values.
                        if (testData.IsDefault())
                        {
                            Logger.Error("Test data is null in initHelper.Setup()!");
                        }
                        else
                        {
                            ValidateWith(testData);
                        }
                    },
                    () => { },
                    RxApp.TaskpoolScheduler).DisposeWith(d);

                Item.UpdateStatus();

                // On deactivation this signal ends any running download.
                d.Add(Disposable.Create(() => enterToBackground.OnNext(Unit.Default)));
            });
        }

        public TestItemVm Item { get; }

        /// <summary>
        /// Set by ValidateWith or by the StartCommand fallback; null before either runs.
        /// </summary>
        private TestData Data { get; set; }

        // ----- PROPERTIES -----
        [Reactive]
        public GradeData Grade { get; private set; }

        [Reactive]
        public TestCheckStatus? CheckStatus { get; private set; }

        [Reactive]
        public ICommentAttachments TeacherAttachments { get; private set; }

        [ObservableAsProperty]
        public bool IsFilesDownloading { get; }

        // ----- COMMANDS -----
        public ReactiveCommand<Unit, Unit> StartCommand { get; }
        public ReactiveCommand<Unit, Unit> ContinueCommand { get; }
        public ReactiveCommand<Unit, Unit> DownloadTestFilesCommand { get; }

        /// <summary>
        /// Stores the loaded test data, recreates the teacher attachments, marks all-unknown
        /// questions as invalid, and gathers the file list that drives the cache state.
        /// </summary>
        private void ValidateWith(TestData data)
        {
            // Either value being null leaves all state unchanged.
            if (Item == null || data == null)
            {
                return;
            }

            Data = data;
            Item.ValidateWith(data);

            // Any existing instance is disposed and replaced by a new one for this data.
            TeacherAttachments?.Dispose();
            TeacherAttachments = commentAttachmentsFactory(data, Item);
            
            // Check data received
            var allQuestionsUnknown =
                data.Questions.IsNullOrAll(q => ModelsEx.IsUnknown(q) || ModelsEx.IsUnsupported(q, Item.Type.Is(CommonScheduleType.Mock)));
            // When the questions are null or all unknown or unsupported (unsupported is judged
            // with the mock flag), the data is flagged invalid and the method returns before
            // testFiles is rebuilt. The file list and cache state therefore keep their prior
            // values.
            if (allQuestionsUnknown)
            {
                Item.Status.InvalidData = true;
                return;
            }

            // The list is rebuilt from scratch: test-level attachments first, then each question's
            // attachments in question order.
            testFiles = new List<ExtendedFileInfo>();
            testFiles.AddRange(data.Attachments);

            if (data.Questions.NotNullAndAny())
            {
                // Questions attachments collecting
                var questionAttachments = data.Questions
                    .SelectMany(q =>
                    {
                        // A question with null or empty attachments adds nothing.
                        var result = new List<ExtendedFileInfo>();
                        if (q.Attachments.NotNullAndAny())
                        {
                            result.AddRange(q.Attachments);
                        }

                        return result;
                    })
                    .VerifyAndCollectToCollection();
                if (questionAttachments.NotNullAndAny())
                {
                    testFiles.AddRange(questionAttachments);
                }
            }

            if (testFiles.IsNullOrEmpty())
            {
                // With no files at all, NoFiles disables the download command.
                Item.Status.CacheState = CacheState.NoFiles;
            }
            else
            {
                // Only states ordered below NotNecessary in the enum are raised to it; states at
                // or above it are left as they are.
                if (Item.Status.CacheState < CacheState.NotNecessary)
                {
                    Item.Status.CacheState = CacheState.NotNecessary;
                }
            }
        }

        /// <summary>
        /// Finds this user's result whose ScheduleId matches the item and pushes it into Item. A
        /// grade is then requested only for results that have been checked.
        /// </summary>
        private async Task<GradeData> GetGrade(ScheduleItemVm item)
        {
            var pastEvents = await RequestAsync(() => testsService.ListTestResultsForSelf(item.Id));
            // A null result list makes pastEvent null, so the method returns null.
            var pastEvent = pastEvents
                ?.FirstOrDefault(x => x.ScheduleId == item.Id);
            if (pastEvent.IsDefault())
            {
                return null;
            }

            Item.ValidateWith(pastEvent);
            // CheckStatus is set even when no grade will be requested, so an unchecked result
            // gives a status but a null grade.
            CheckStatus = pastEvent.CheckStatus;

            switch (pastEvent.CheckStatus)
            {
                case TestCheckStatus.AutoChecked:
                case TestCheckStatus.CheckedByTeacher:
                    // The grade is looked up by result id, subject id and the current account
                    // role's id.
                    return await RequestAsync(() =>
                        gradeService.GetGrade(
                            pastEvent.Id,
                            item.SubjectId,
                            ResolveService<IAccountService>().CurrentRole.Id));
                default:
                    return null;
            }
        }
    }
}
