/*
 * Backs a test's details page. On activation it loads the test and, for tests that are not mock
 * tests, the grade. ValidateWith copies the loaded data onto Item, creates the teacher
 * attachments, gathers the test and question files into testFiles and sets the cache state.
 * DownloadTestFilesCommand, which runs only while that state is Pending, saves the files and then
 * stores Item's status. JoinCommand builds a classroom maintainer, requests permissions and asks
 * to join. OnPushedToStack restores the status saved earlier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Cache;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.V2.Services.Permissions;
using SylaLia.V2.Services.PlatformServices;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.ViewModels.Classroom;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using static SylaLia.V2.Constants;

namespace SylaLia.V2.ViewModels;

public class TestDetailsVm : FactoryVm
{
    /// <summary>
    /// Files of the test and of its questions, rebuilt by ValidateWith and read by the download
    /// command.
    /// </summary>
    List<ExtendedFileInfo> testFiles;

    readonly IGradeService gradeService;
    readonly ITestService testsService;

    readonly Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory;

    /// <summary>
    /// Maintainer from the last join; the next join disposes it before creating another.
    /// </summary>
    IDisposable classroomScopeLifetime;
    readonly IDbCache<Guid, TestStatusPlain> testStatusCache;

    public TestDetailsVm(
        TestItemVm item,
        Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory,
        Func<IScheduleStatusItem, IClassroomMaintainer> classroomMaintainerFactory,
        IDialogService dialogService,
        ILoadingDialog loadingDialog,
        IDbCache<Guid, TestStatusPlain> testStatusCache,
        IFileCacheService fileCacheService,
        ITestService testsService,
        IGradeService gradeService,
        IPermissionsService permissionsService,
        InitHelper initHelper,
        IScopeDisposer scopeDisposer)
    {
        Item = item;
        this.commentAttachmentsFactory = commentAttachmentsFactory;
        this.testStatusCache = testStatusCache;
        this.testsService = testsService;
        this.gradeService = gradeService;
        Lifetime.Add(scopeDisposer);

        // True only while the cache state is Pending, so the download command is off once files
        // are cached or there are none.
        var any = this.WhenAnyValue(p => p.Item.Status.CacheState, s => s is CacheState.Pending);

        DownloadTestFilesCommand = ReactiveCommand
                                  .CreateFromObservable(() => Observable.FromAsync(DownloadTestFilesInternalAsync).SubscribeOn(RxApp.TaskpoolScheduler), any);

        // The Hide at the end of the download method is skipped when it throws, so the dialog is
        // closed here.
        DownloadTestFilesCommand.ThrownExceptions.Subscribe(ex =>
        {
            loadingDialog.Hide();
        });

        async Task DownloadTestFilesInternalAsync()
        {
            loadingDialog.Show(Localize.PleaseWait);

            // Select is lazy: no SaveAsync starts until Task.WhenAll enumerates it below, so test
            // files are saved only after any teacher attachment download has finished.
            var downloadTasks = testFiles.Select(f => fileCacheService.SaveAsync(f, Item));
            if (TeacherAttachments.State != AttachmentState.Cached
             && TeacherAttachments.HasContent)
            {
                await TeacherAttachments.DownloadAttachmentsCommand.Execute();
            }

            var results = await Task.WhenAll(downloadTasks);

            // Each result must be neither the default status nor Cancelled. For example, one
            // Cancelled file leaves the state Pending and the command stays enabled. An empty
            // testFiles gives true.
            var done = results.All(s => s != default(FileCacheStatus) && s != FileCacheStatus.Cancelled);
            if (done)
            {
                Item.Status.CacheState = CacheState.Cached;
                // Stored so OnPushedToStack can restore the cached state on a later visit.
                await this.testStatusCache.AddOrUpdate((TestStatusPlain)Item);
            }

            loadingDialog.Hide();
        }

        // Moved to the main thread because it drives the command's CanExecute.
        var canJoin = Item.CanJoinObservable
                          .SubscribeOn(RxApp.TaskpoolScheduler)
                          .ObserveOn(RxApp.MainThreadScheduler);

        JoinCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            Logger.Information("JoinCommand Start");
            DebugBenchmark.Restart();

            classroomScopeLifetime?.Dispose();
            classroomScopeLifetime = null;

            Item.ValidateWith(Data);
            var classroomMaintainer = classroomMaintainerFactory?.Invoke(Item);
            // With no maintainer the command ends before any permission is requested.
            if (classroomMaintainer.IsDefault())
                return;

            classroomScopeLifetime = classroomMaintainer;
            // Also tied to the view model's Lifetime, so it is disposed even if no further join
            // happens.
            classroomScopeLifetime.DisposeWith(Lifetime);
                
            await Data.RequestMandatoryPermissions(permissionsService);

            // A false result only shows the rejection alert; the command completes either way.
            var isRequestJoinOk = await classroomMaintainer.RequestJoinCommand.Execute();
            if (!isRequestJoinOk)
            {
                await dialogService.DisplayAlert(Localize.JoinRejected, "", Localize.Ok);
            }

            Logger.Information("JoinCommand Finished");
        }, canJoin);

        this.WhenActivated((CompositeDisposable d) =>
        {
            Logger.Debug("{Status}", Item.Status);
            // Callback for initHelper; default data is logged and ignored, and Data stays unset.
            async void UpdateData(TestData testData)
            {
                Logger.Debug("{Status}", Item.Status);
                if (testData.IsDefault())
                {
                    Logger.Error("Test data is null in initHelper.Setup()!");
                    return;
                }

                ValidateWith(testData);
            }

            async Task<TestData> GetData()
            {
                var data = await RequestAsync(() => testsService.Get(Item.Id));
                return data;
            }

            // Grades are only fetched for tests that are not mock tests, and only once while
            // Grade is still unset.
            if (!Item.Type.Is(CommonScheduleType.Mock)
             && Grade.IsDefault())
            {
                initHelper.Setup(() => GetGrade(Item), v => Grade = v, () => { }, RxApp.TaskpoolScheduler);
            }

            // Data is set only by ValidateWith, so after one successful load later activations
            // skip the request.
            if (!Data.IsDefault())
                return;

            // The load ends with the activation, so data arriving after the page has left is not
            // applied to its disposed scope; the next activation loads it again.
            initHelper.Setup(GetData, UpdateData, () => { }, RxApp.TaskpoolScheduler).DisposeWith(d);
        });
    }

    /// <summary>
    /// Ignores the call when Item or data is null; otherwise the data replaces Data and is applied
    /// to Item.
    /// </summary>
    private void ValidateWith(TestData data)
    {
        if (Item is null || data is null)
            return;

        Data = data;
        Item.ValidateWith(data);

        // Created from the first data only; later validations keep the same instance.
        TeacherAttachments ??= commentAttachmentsFactory(data, Item);  

        // When no question is usable, the test is marked invalid and testFiles and the cache state
        // are left untouched.
        if (data.Questions.IsNullOrAll(q => q.IsUnknown() || q.IsUnsupported(Item.Type.Is(CommonScheduleType.Mock))))
        {
            Item.Status.InvalidData = true;
            return;
        }

        // A fresh list each time, so validating twice does not add files twice.
        testFiles = new();
        testFiles.AddRange(data.Attachments);
        if (data.Questions.NotNullAndAny())
        {
            // Flattens the questions' attachments; a question without any adds nothing.
            var nestedAttachments = data.Questions
                                        .SelectMany(q =>
                                         {
                                             List<ExtendedFileInfo> attachments = new();
                                             if (q.Attachments.NotNullAndAny())
                                                 attachments.AddRange(q.Attachments);
                                             return attachments;
                                         }).VerifyAndCollectToCollection();
            if (nestedAttachments.NotNullAndAny())
            {
                testFiles.AddRange(nestedAttachments);
            }
        }

        if (testFiles.NotNullAndAny())
        {
            // Only a state below Pending is raised; a state at or above Pending is kept.
            if (Item.Status.CacheState < CacheState.Pending)
                Item.Status.CacheState = CacheState.Pending;
        }
        else
        {
            // NoFiles also keeps the download command disabled.
            Item.Status.CacheState = CacheState.NoFiles;
        }
    }

    public TestItemVm Item { get; }

    /// <summary>
    /// Null until the first successful load.
    /// </summary>
    TestData Data { get; set; }

    [Reactive]
    public GradeData Grade { get; private set; }

    [Reactive]
    public TestCheckStatus? CheckStatus { get; private set; }

    public ReactiveCommand<Unit, Unit> DownloadTestFilesCommand { get; }

    public ReactiveCommand<Unit, Unit> JoinCommand { get; }

    [Reactive]
    public ICommentAttachments TeacherAttachments { get; private set; }

    /// <summary>
    /// The stored status may be null; it is passed to Item.Status.ValidateWith as returned.
    /// </summary>
    public override async Task OnPushedToStack()
    {
        var testStatus = await this.testStatusCache.GetByKeyAsync(Item.Id);
        testStatus?.ValidateStatus();
        Item.Status.ValidateWith(testStatus);
    }

    /// <summary>
    /// Picks the result whose ScheduleId matches the item and records its check status. Only
    /// AutoChecked or CheckedByTeacher results lead to a grade request, using the subject and the
    /// current role. Any other case returns null, so Grade stays unset and the next activation asks
    /// again.
    /// </summary>
    private async Task<GradeData> GetGrade(ScheduleItemVm item)
    {
        var results = await RequestAsync(() => testsService.ListTestResultsForSelf(item.Id));
        var grade = results?.FirstOrDefault(x => x.ScheduleId == item.Id);

        if (grade.IsDefault())
            return null;

        Item.ValidateWith(grade);

        CheckStatus = grade.CheckStatus;

        switch (grade.CheckStatus)
        {
            case TestCheckStatus.AutoChecked:
            case TestCheckStatus.CheckedByTeacher:
                return await RequestAsync(() => gradeService.GetGrade(grade.Id, item.SubjectId, ResolveService<IAccountService>().CurrentRole.Id));
            default:
                return null;
        }
    }
}
