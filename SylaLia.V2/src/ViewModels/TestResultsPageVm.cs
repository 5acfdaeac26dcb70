/*
 * Drives a page that shows one test result together with the schedule item it belongs to. Setting
 * ScheduleId fetches that item and fills in its teacher name from a cache. Setting TestResultId
 * fetches the results. Once both a schedule and non-null results exist, they are combined into
 * ResultsVm on a background task. LoadingDataState becomes Loading when a results fetch starts,
 * Error on null results or on an exception from the three private commands, and HasData once
 * results are resolved. All subscriptions are tied to Lifetime.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Models.Cache;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.Services.PlatformServices;
using ImageFromXamarinUI;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.XamForms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SylaLia.V2.ViewModels
{
    public class TestResultsPageVm : FactoryVm, ILoadingVm
    {
        private readonly ITestService testService;
        private readonly ILoadingDialog loadingDialog;
        private readonly Func<ScheduleEventData, IScheduleTimeItem> itemVmFactory;
        private readonly ICachedItemsProvider<Guid, TeacherParticipantData> teachersCache;

        /// <summary>
        /// The caller sets Schedule (or ScheduleId) and TestResultId after the push; the results are
        /// fetched by TestResultId and, with the schedule, resolved into ResultsVm.
        /// </summary>
        public TestResultsPageVm(ITestService testService,
            ILoadingDialog loadingDialog,
            Func<ScheduleEventData, IScheduleTimeItem> itemVmFactory,
            ICachedItemsProvider<Guid, TeacherParticipantData> teachersCache,
            Func<IScheduleTimeItem, AppliedTest, TestResultsVm> resultsVmFactory)
        {
            this.testService = testService;
            this.loadingDialog = loadingDialog;
            this.itemVmFactory = itemVmFactory;
            this.teachersCache = teachersCache;

            GetScheduleCommand = ReactiveCommand.CreateFromTask<Guid, IScheduleTimeItem>(GetSchedule);
            GetResultsCommand = ReactiveCommand.CreateFromTask<Guid, AppliedTest>(GetResults);
            // Task.Run puts the factory call on the thread pool, so building the results view
            // model does not run on the thread that invoked the command.
            ResolveResultsCommand = ReactiveCommand.CreateFromTask<(IScheduleTimeItem, AppliedTest), TestResultsVm>(
                x => Task.Run(() => resultsVmFactory(x.Item1, x.Item2)));
            // The results panel as an image, handed to the share sheet as a file.
            ShareResultCommand = ReactiveCommand.CreateFromTask<VisualElement>(async view =>
            {
                // The file is named after the result id, and File.Create overwrites it, so sharing
                // the same result again replaces the earlier image. The using blocks close both
                // streams before the share request reads the file.
                var path = Path.Combine(FileSystem.CacheDirectory, $"{TestResultId}.png");
                using (var image = await view.CaptureImageAsync())
                using (var file = File.Create(path))
                {
                    await image.CopyToAsync(file);
                }

                await Share.RequestAsync(new ShareFileRequest(new ShareFile(path)));
            });
            // The action is empty because only the command's output matters: it feeds the
            // CombineLatest that re-runs the results fetch. It can execute only in the Error or
            // NoInternet states.
            RetryCommand = ReactiveCommand.Create(() => { },
                this.WhenAnyValue(p => p.LoadingDataState).Select(s => s is LoadingDataState.Error or LoadingDataState.NoInternet));

            // The empty Guid is filtered out, so the property's initial value never triggers a
            // request.
            this.WhenAnyValue(p => p.ScheduleId)
                .Where(id => !id.IsDefaultStruct())
                .InvokeCommand(GetScheduleCommand)
                .DisposeWith(Lifetime);
            // A null item (nothing found) leaves the current Schedule unchanged.
            GetScheduleCommand.Where(s => s != null).Subscribe(s => Schedule = s).DisposeWith(Lifetime);

            // StartWith lets CombineLatest emit as soon as a real id arrives, and each retry
            // re-emits the latest id. For example, if id A fails, Retry sends A again and the
            // state returns to Loading.
            this.WhenAnyValue(p => p.TestResultId)
                .Where(id => !id.IsDefaultStruct())
                .CombineLatest(RetryCommand.StartWith(Unit.Default), (id, _) => id)
                .Do(_ => LoadingDataState = LoadingDataState.Loading)
                .InvokeCommand(GetResultsCommand)
                .DisposeWith(Lifetime);

            // Resolution waits until both sides have a value, then runs again when either a new
            // schedule or new non-null results arrive. Failed fetches never reach the factory.
            this.WhenAnyValue(p => p.Schedule)
                .Where(s => s != null)
                .CombineLatest(GetResultsCommand.Where(r => r != null), (s, r) => (s, r))
                .InvokeCommand(ResolveResultsCommand)
                .DisposeWith(Lifetime);
            ResolveResultsCommand.ToPropertyEx(this, x => x.ResultsVm);

            GetResultsCommand.Where(r => r == null).Subscribe(_ => LoadingDataState = LoadingDataState.Error).DisposeWith(Lifetime);
            ResolveResultsCommand.Subscribe(_ => LoadingDataState = LoadingDataState.HasData).DisposeWith(Lifetime);
            // Hiding the dialog here covers GetResults, which skips its own Hide when the request
            // throws.
            Observable.Merge(GetScheduleCommand.ThrownExceptions, GetResultsCommand.ThrownExceptions, ResolveResultsCommand.ThrownExceptions)
                .Subscribe(ex =>
                {
                    Logger.Error(ex, "Test results");
                    loadingDialog.Hide();
                    LoadingDataState = LoadingDataState.Error;
                })
                .DisposeWith(Lifetime);
            Lifetime.Add(Disposable.Create(() => ResultsVm?.Dispose()));
        }

        private async Task<AppliedTest> GetResults(Guid resultId)
        {
            // Show and Hide bracket only a request that completes, whether or not it returns data.
            loadingDialog.Show(1250);
            var data = await RequestAsync(() => testService.GetTestResults(resultId));
            loadingDialog.Hide();
            return data;
        }

        private async Task<IScheduleTimeItem> GetSchedule(Guid scheduleId)
        {
            var data = await RequestAsync(() => testService.Get(scheduleId));
            // Returning null here makes the Schedule subscription ignore an empty response.
            if (data.IsDefault())
            {
                return default;
            }

            var testItemVm = itemVmFactory(data);
            // ??= keeps a name the factory already set. The cache is queried only when TeacherId
            // is non-empty, and a missing entry leaves the name null.
            testItemVm.TeacherName ??= testItemVm.TeacherId.IsDefaultStruct()
                ? default
                : (await teachersCache.GetByKeyAsync(testItemVm.TeacherId))?.GetFullName();
            return testItemVm;
        }

        /// <summary>
        /// These start as Guid.Empty, which the constructor's pipelines ignore until the caller
        /// assigns real ids.
        /// </summary>
        [Reactive] public Guid ScheduleId { get; set; }
        [Reactive] public Guid TestResultId { get; set; }
        [Reactive] public IScheduleTimeItem Schedule { get; set; }

        [ObservableAsProperty]
        public TestResultsVm ResultsVm { get; }

        private ReactiveCommand<Guid, IScheduleTimeItem> GetScheduleCommand { get; }
        private ReactiveCommand<Guid, AppliedTest> GetResultsCommand { get; }
        private ReactiveCommand<(IScheduleTimeItem, AppliedTest), TestResultsVm> ResolveResultsCommand { get; }
        public ReactiveCommand<VisualElement, Unit> ShareResultCommand { get; }

        [Reactive] public LoadingDataState LoadingDataState { get; set; }

        public ReactiveCommand<Unit, Unit> RetryCommand { get; }
    }
}
