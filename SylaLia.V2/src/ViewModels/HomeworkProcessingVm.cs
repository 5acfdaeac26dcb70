/*
 * Drives a homework detail screen. It wraps a HomeworkItemVm, loads fresh homework data, the
 * lesson, child stage homeworks and applied submissions, and folds the results back into the
 * item's status, the grades and the attachment view models. The constructor wires commands whose
 * availability follows Item.TimeState, Item.Status.SubmitState and CacheState, then starts
 * Initialize through InitializeCommand. Results from either submit path flow into the ValidateWith
 * overload for applied homeworks. ShowGradesBlock, ShowSingleGrade and IsEvaluating are derived
 * from Grades through one shared published stream.
 */
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services.OverlayPresenter;
using SylaLia.V2.ViewModels.Attachments;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace SylaLia.V2.ViewModels
{
    public class HomeworkProcessingVm : FactoryVm
    {
        /// <summary>
        /// Builds attachment view models from attachment info, with Item as the cache context;
        /// instances made here are disposed here when they are replaced.
        /// </summary>
        private readonly Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory;
        /// <summary>
        /// Used both to open stage details and to create the lesson view model, whose result
        /// Initialize casts to LessonItemVm.
        /// </summary>
        private readonly Func<ScheduleEventData, IScheduleTimeItem> scheduleVmFactory;
        private readonly IHomeworkService homeworkService;
        private readonly ILessonService lessonService;

        public HomeworkProcessingVm(
            HomeworkItemVm item,
            IOverlayPresenter overlayPresenter,
            Func<ICommentAttachmentInfo, ICacheItemInfo, ICommentAttachments> commentAttachmentsFactory,
            Func<HomeworkItemVm, SubmitHomeworkOverlayVm> submitHomeworkOverlayVmFactory,
            Func<ScheduleEventData, IScheduleTimeItem> scheduleVmFactory,
            ILessonService lessonService,
            IHomeworkService homeworkService)
        {
            this.lessonService = lessonService;
            this.homeworkService = homeworkService;
            this.commentAttachmentsFactory = commentAttachmentsFactory;
            this.scheduleVmFactory = scheduleVmFactory;

            Item = item;

            // Downloading is enabled only while the cache state is Pending, which
            // ValidateWith(HomeworkData) sets when the homework has attachments.
            var isFilesAvailable = this
                .WhenAnyValue(p => p.Item.Status.CacheState)
                .Select(s => s == CacheState.Pending);

            // With no teacher attachments the command completes at once without a value; otherwise
            // it forwards to the attachments' own download command.
            DownloadFilesCommand = ReactiveCommand.CreateFromObservable(() =>
                !(TeacherCommentAttachments is null)
                ? TeacherCommentAttachments.DownloadAttachmentsCommand.Execute()
                : Observable.Empty(Unit.Default), isFilesAvailable, RxApp.MainThreadScheduler);

            // Wrapped in a command so it can be executed at the end of the constructor, with that
            // subscription tied to Lifetime.
            InitializeCommand = ReactiveCommand.CreateFromTask(Initialize);

            // Offline homework can never be submitted through the overlay. Other types need
            // both the live period and the CanSubmit state.
            var canSubmit = Item.Type.Is(CommonScheduleType.Offline)
                ? Observable.Return(false)
                : Observable.CombineLatest(
                    this.WhenAnyValue(p => p.Item.TimeState).Select(s => s.IsInLivePeriod()),
                    this.WhenAnyValue(p => p.Item.Status.SubmitState).Select(s => s == SubmitState.CanSubmit),
                    (x1, x2) => x1 && x2);
            ShowSubmitHomeworkOverlayCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // Waits until the overlay is shown, then listens for a single submit result. A
                // non-default success, or null when the submit command faults, is held until the
                // overlay's hiding signal fires, so validation happens only once the overlay
                // closes. Null results are dropped after Take(1), so a failed submit changes
                // nothing here.
                var overlay = await overlayPresenter.Show(() => Task.FromResult(submitHomeworkOverlayVmFactory(item)));
                overlay.SubmitCommand
                    .Where(x => !x.IsDefault())
                    .Catch(Observable.Return<AppliedHomework>(null))
                    .Merge(overlay.SubmitCommand.ThrownExceptions.Select(_ => (AppliedHomework)null))
                    .CombineLatest(overlay.HidingSignal, (x1, _) => x1)
                    .Take(1)
                    .Where(x => !x.IsDefault())
                    .Select(x => new[] { x })
                    .Subscribe(ValidateWith);
            }, canSubmit);

            // The offline window covers every time state from Started through
            // HasPassed, inclusive. This relies on the ordering of the enum values.
            var canSubmitOffline = Item.Type.Is(CommonScheduleType.Online)
                ? Observable.Return(false)
                : Observable.CombineLatest(
                    this.WhenAnyValue(p => p.Item.TimeState)
                        .Select(s => s >= ScheduleTimeState.Started && s <= ScheduleTimeState.HasPassed),
                    this.WhenAnyValue(p => p.Item.Status.SubmitState).Select(s => s == SubmitState.CanSubmit),
                    (x1, x2) => x1 && x2);
            SubmitOfflineCommand = ReactiveCommand.CreateFromObservable(() =>
            {
                // The overlay view model is created but never shown; only its submit command is
                // reused. The subscription is attached before Execute so the first result, or null
                // on failure, reaches ValidateWith, while the command's own result is returned to
                // the caller.
                var overlay = submitHomeworkOverlayVmFactory(item);
                overlay.SubmitCommand
                    .Catch(Observable.Return<AppliedHomework>(null))
                    .Merge(overlay.SubmitCommand.ThrownExceptions.Select(_ => (AppliedHomework)null))
                    .Take(1)
                    .Select(x => new[] { x })
                    .Subscribe(ValidateWith);

                return overlay.SubmitCommand.Execute();
            }, canSubmitOffline);

            var canSubmitAgain = this
                .WhenAnyValue(p => p.Item.Status.SubmitState)
                .Select(s => s == SubmitState.CanResubmit);
            // Resubmission reuses the overlay flow by executing ShowSubmitHomeworkOverlayCommand,
            // but is gated on CanResubmit.
            ShowResubmitHomeworkOverlayCommand = ReactiveCommand.CreateFromObservable(
                () => ShowSubmitHomeworkOverlayCommand.Execute(), canSubmitAgain);

            // Opens a stage by creating a schedule view model for its homework data and executing
            // its details command.
            NavigateToStageCommand = ReactiveCommand.CreateFromObservable<HomeworkWithGrade, Unit>(hw
                => scheduleVmFactory(hw.Homework).OpenDetailsCommand.Execute());

            // Published so the three grade-derived properties share one subscription to Grades;
            // nothing flows until Connect is called below.
            var gradesObservable = this
                .WhenAnyValue(x => x.Grades)
                .Select(x => x.NotNullAndAny())
                .Publish();

            // Grade follows the first grade; when Grades becomes null or empty, nothing is emitted
            // and Grade keeps its previous value.
            _ = this.WhenAnyValue(x => x.Grades)
                .Where(x => !(x.IsNullOrEmpty()))
                .Select(x => x.First())
                .ToPropertyEx(this, x => x.Grade);

            // Offline homework shows the whole grades block. Any other type shows only the
            // first grade, so at most one of these two flags is true.
            _ = gradesObservable
                .Select(x => x && Item.Type.Common.HasFlag(CommonScheduleType.Offline))
                .ToPropertyEx(this, x => x.ShowGradesBlock);

            _ = gradesObservable
                .Select(x => x && !Item.Type.Common.HasFlag(CommonScheduleType.Offline))
                .ToPropertyEx(this, x => x.ShowSingleGrade);

            // True while the work is submitted but ungraded: Submitted with an empty Grades gives
            // true, while Submitted with one grade gives false.
            _ = this
                .WhenAnyValue(x => x.Item.Status.SubmitState)
                .CombineLatest(gradesObservable, (state, hasGrades) => state == SubmitState.Submitted && !hasGrades)
                .ToPropertyEx(this, x => x.IsEvaluating);

            // Connected only after all three subscribers are attached, so none of them misses the
            // initial value.
            gradesObservable.Connect();

            InitializeCommand.Execute().Subscribe().DisposeWith(Lifetime);
        }

        private async Task Initialize()
        {
            // Child stages are requested only for a top-level homework, one without
            // ParentHomeworkId; a stage itself gets an empty list. The three requests start
            // together and are awaited as a group.
            var stagesTask = !Item.Data.ParentHomeworkId.HasValue
                ? RequestAsync(() => homeworkService.GetChildHomeworks(Item.Id))
                : Task.FromResult(Array.Empty<HomeworkData>().AsEnumerable());
            var refreshTask = RequestAsync(() => homeworkService.Get(Item.Id));
            var lessonTask = Item.Data.LessonId.HasValue
                ? RequestAsync(() => lessonService.Get(Item.Data.LessonId.Value))
                : Task.FromResult((LessonData)null);

            // Applied submissions are fetched separately and applied on the main thread as soon as
            // they arrive, independent of the wait below.
            GetApplied(Item.Data)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(ValidateWith);

            await Task.WhenAll(stagesTask, refreshTask, lessonTask);

            // A default refresh result is skipped, leaving the current item data in place.
            if (!refreshTask.Result.IsDefault())
            {
                ValidateWith(refreshTask.Result);
            }

            if (!lessonTask.Result.IsDefault())
            {
                Lesson = (LessonItemVm)scheduleVmFactory(lessonTask.Result);
            }

            if (stagesTask.Result.NotNullAndAny())
            {
                // Stages is set first with no applied data. Each stage's AppliedHomeworks is
                // filled in later as its own request completes, in whatever order those requests
                // finish.
                Stages = stagesTask.Result
                    .Select(x => new HomeworkWithGrade { Homework = x })
                    .ToArray();

                _ = Observable.Merge(Stages
                    .Select(item => GetApplied(item.Homework)
                                        .Select(applied => (item, applied))))
                                    .Subscribe(x =>
                                    {
                                        var (item, applied) = x;

                                        item.AppliedHomeworks = applied;
                                    });
            }
        }

        /// <summary>
        /// Deferred: every subscription issues a new request for the applied homeworks of the given
        /// homework.
        /// </summary>
        private IObservable<IEnumerable<AppliedHomework>> GetApplied(HomeworkData hw)
        {
            return Observable.FromAsync(() => RequestAsync(() => homeworkService.GetAppliedHomeworks(hw.Id)));
        }

        [Reactive]
        public IEnumerable<HomeworkWithGrade> Stages
        {
            get;
            private set;
        }

        public HomeworkItemVm Item { get; }
        public ReactiveCommand<Unit, Unit> DownloadFilesCommand { get; }
        public ReactiveCommand<Unit, Unit> ShowSubmitHomeworkOverlayCommand { get; }
        public ReactiveCommand<Unit, AppliedHomework> SubmitOfflineCommand { get; }
        public ReactiveCommand<Unit, Unit> ShowResubmitHomeworkOverlayCommand { get; }
        [ObservableAsProperty]
        public bool ShowGradesBlock { get; }
        [ObservableAsProperty]
        public bool ShowSingleGrade { get; }
        [ObservableAsProperty]
        public bool IsEvaluating { get; }
        [ObservableAsProperty]
        public GradeData Grade { get; }
        [Reactive]
        public IReadOnlyCollection<GradeData> Grades { get; private set; }
        [Reactive]
        public LessonItemVm Lesson { get; private set; }
        public ReactiveCommand<HomeworkWithGrade, Unit> NavigateToStageCommand { get; }
        private ReactiveCommand<Unit, Unit> InitializeCommand { get; }
        [Reactive]
        public ICommentAttachments HomeworkAttachments { get; private set; }
        [Reactive]
        public ICommentAttachments SubmittedAttachments { get; private set; }
        [Reactive]
        public ICommentAttachments TeacherCommentAttachments { get; private set; }

        /// <summary>
        /// Treats the first applied homework as the current one for status and attachments, while
        /// Grades collects the temporary grades from all of them. With no entries the status
        /// becomes Unknown, and grades and attachments keep their previous values.
        /// </summary>
        private void ValidateWith(IEnumerable<AppliedHomework> appliedHomeworks)
        {
            var homeworks = appliedHomeworks.VerifyAndCollectToCollection();

            if (homeworks.IsNullOrEmpty())
            {
                Item.Status.Apply(AppliedHomeworkStatus.Unknown);
                return;
            }

            Grades = homeworks
                .SelectMany(x => x.TempGrades)
                .VerifyAndCollectToCollection();
            var first = homeworks.First();

            Item.Status.Apply(first.CheckStatus);

            // Old attachment objects are disposed and cleared before being rebuilt, so a result
            // without submitted or teacher attachments leaves the property null.
            SubmittedAttachments?.Dispose();
            SubmittedAttachments = null;

            if (!first.SubmittedCommentAttachments.IsDefault())
            {
                SubmittedAttachments = commentAttachmentsFactory(first.SubmittedCommentAttachments, Item);
            }

            TeacherCommentAttachments?.Dispose();
            TeacherCommentAttachments = null;

            if (!first.TeacherCommentAttachments.IsDefault())
            {
                TeacherCommentAttachments = commentAttachmentsFactory(first.TeacherCommentAttachments, Item);
            }
        }

        /// <summary>
        /// Merges fresh homework data into Item, then adjusts CacheState.
        /// </summary>
        private void ValidateWith(HomeworkData data)
        {
            if(Item is null)
            {
                return;
            }

            Item.ValidateWith(data);

            if(data.Attachments.NotNullAndAny())
            {
                // Attachments raise the state to Pending only when it is below Pending, so a later
                // state is kept. With no attachments the state is set to NoFiles, which disables
                // DownloadFilesCommand.
                if(Item.Status.CacheState < CacheState.Pending)
                {
                    Item.Status.CacheState = CacheState.Pending;
                }
            }
            else
            {
                Item.Status.CacheState = CacheState.NoFiles;
            }

            // When the new data has no homework comment attachments, the existing
            // HomeworkAttachments is left as it is.
            if (!data.HomeworkCommentAttachments.IsDefault())
            {
                HomeworkAttachments?.Dispose();
                // The old instance is disposed and replaced by one for this data.
                HomeworkAttachments = commentAttachmentsFactory(data.HomeworkCommentAttachments, Item);
            }
        }
    }
}
