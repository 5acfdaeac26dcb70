/*
 * Base view model for taking a test in a classroom event. It waits until the item's participation
 * state first becomes InProgress, then builds the question view models, restores or loads cached
 * answers, starts cache syncing and selects the first question not yet executed. Question changes
 * come from ChangeQuestionCommand, which the Next and Previous commands wrap, and from each
 * question's own selection command; both paths end in ProcessSelection and SetCurrentTo. When
 * every question is executed, the item is raised to AllQuestionsAnswered and finishing is invoked
 * automatically, unless the schedule time passed or submission began first. PerformSubmitResults
 * stops syncing, submits the cached answers and clears the cache on success.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Helpers;
using SylaLia.Plugin.AudioManager;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Classroom;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Models.Test;
using SylaLia.V2.Services.ClassroomTrackerClient;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.ViewModels.Classroom;
using SylaLia.V2.ViewModels.Questions;
using SylaLia.V2.ViewModels.Questions.Answers;
using SylaLia.Views.Classroom.Metadata;
using DynamicData;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Essentials;

namespace SylaLia.V2.ViewModels
{
    /// <summary>
    /// Subclasses supply the previous/next availability streams and the navigation methods, and the
    /// base class drives the question set and its lifecycle.
    /// </summary>
    public abstract class ParticipateTestVmBase<TItem>
        : FactoryVm, IClassroomEvent<TItem>, IQuestionsProcessing
        where TItem : TestItemVm
    {
        #region Primary

        private readonly ITestService testService;
        private readonly ParticipateTestCacheSync cacheSync;
        private readonly IClassroomTrackerClient classroomTrackerClient;

        /// <summary>
        /// Receives the 1-based position of a question among the filtered questions, the question
        /// data and the item as cache info.
        /// </summary>
        private readonly Func<int, TestQuestion, ICacheItemInfo, IParticipatingQuestionItem> questionItemVmFactory;

        /// <summary>
        /// A 0/1 gate switched with Interlocked so only one ChangeQuestionCommand run moves the
        /// selection at a time; requests arriving while it is 1 are dropped, not queued.
        /// </summary>
        private int isQuestionChanging;
        
        public ParticipateTestVmBase(
            TItem item,
            [NotNull] IClassroomMaintainer classroomMaintainer,
            [NotNull] Func<int, TestQuestion, ICacheItemInfo, IParticipatingQuestionItem> questionItemVmFactory,
            [NotNull] ParticipateTestCacheSync cacheSync,
            [NotNull] ITestService testService,
            [NotNull] IClassroomTrackerClient classroomTrackerClient,
            [NotNull] IAudioManager audioManager)
        {
            this.testService = testService;
            this.cacheSync = cacheSync;
            this.classroomTrackerClient = classroomTrackerClient;

            this.questionItemVmFactory = questionItemVmFactory;
            Classroom = classroomMaintainer;
            Item = item;

            // Audio playback is stopped when this view model's lifetime is disposed.
            Disposable.Create(audioManager.Stop).DisposeWith(Lifetime);

            // The classroom maintainer and cache sync are owned here and disposed together with
            // this view model.
            Lifetime.Add(Classroom);
            Lifetime.Add(cacheSync);

            // Emits a single Unit the first time the state is InProgress and then completes; if
            // the state is already InProgress when connected, WhenAnyValue delivers it at once.
            // Publish lets every subscriber below share one source, and nothing flows until
            // Connect is called further down, so all subscribers must be attached before that
            // call.
            var participationStarted = this.WhenAnyValue(p => p.Item.Status.ParticipateState)
                .Select(x => x == ParticipateState.InProgress)
                .Where(x => x)
                .Take(1)
                .ToSignal()
                .Publish();

            participationStarted
                .Do(_ => Logger.Information("ParticipationStarted Signal!"))
                .Subscribe();

            ParticipationStartedSignal = participationStarted
                .AsObservable();
            
            ChangeQuestionCommand = ReactiveCommand.CreateFromTask<QuestionChangeRequest, Unit>(async request =>
            {
                Logger.Debug("ChangeQuestionCommand invoked with: Request: @{Request}", request);

                // Exchange writes 1 and returns the previous value, so a previous 1 means another
                // change is still in progress and this request is ignored.
                if (Interlocked.Exchange(ref isQuestionChanging, 1) == 1)
                {
                    return Unit.Default;
                }

                // With current question 3, Previous gives 2 and Next gives 4; with no current
                // question the null Number falls back to 1. Results outside 1..Count, such as 0 or
                // Count + 1, are wrapped by ProcessSelection.
                var number = request switch
                {
                    QuestionChangeRequest.First => 1,
                    QuestionChangeRequest.FirstNotExecuted => Questions.FirstOrDefault(q => !q.Status.IsExecuted())?.Number ?? 1,
                    QuestionChangeRequest.Previous => (CurrentQuestion as IQuestionItem)?.Number - 1 ?? 1,
                    QuestionChangeRequest.Next => (CurrentQuestion as IQuestionItem)?.Number + 1 ?? 1,
                    QuestionChangeRequest.Last => Questions.Count,
                    _ => throw new ArgumentOutOfRangeException(nameof(request), request, null)
                };

                await ProcessSelection(number);

                // The gate stays closed for InputThrottle after the selection finishes, so
                // repeated taps inside that window are ignored.
                await Task.Delay(Constants.InputThrottle);
                Interlocked.Exchange(ref isQuestionChanging, 0);

                return Unit.Default;
            });

            // Published so the property and the command below share one subscription to the
            // subclass stream; it is connected only after both are attached.
            var next = NextQuestionCommandCanExecute.DistinctUntilChanged().Publish();
            // CombineLatest yields nothing until participation has started and two more seconds
            // have passed, so NextQuestionCanExecute stays false until then and afterwards follows
            // the subclass stream.
            next
                .CombineLatest(participationStarted.Delay(TimeSpan.FromSeconds(2)), (x1, x2) => x1)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, x => x.NextQuestionCanExecute);

            // Enabled only while the subclass stream is true and ChangeQuestionCommand is not
            // running; this condition does not wait for the delayed start signal.
            NextQuestionCommand = ReactiveCommand.CreateFromObservable(() => ChangeQuestionCommand.Execute(QuestionChangeRequest.Next),
                    next.CombineLatest(ChangeQuestionCommand.CanExecute, (x1, x2) => x1 && x2)
                    .ObserveOn(RxApp.MainThreadScheduler))
                .DisposeWith(Lifetime);

            next.Connect().DisposeWith(Lifetime);

            var previous = PreviousQuestionCommandCanExecute.DistinctUntilChanged().Publish();
            previous
                .CombineLatest(participationStarted.Delay(TimeSpan.FromSeconds(2)), (x1, x2) => x1)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, x => x.PreviousQuestionCanExecute);

            PreviousQuestionCommand = ReactiveCommand.CreateFromObservable(() => ChangeQuestionCommand.Execute(QuestionChangeRequest.Previous),
                    previous.CombineLatest(ChangeQuestionCommand.CanExecute, (x1, x2) => x1 && x2)
                    .ObserveOn(RxApp.MainThreadScheduler))
                .DisposeWith(Lifetime);

            previous.Connect().DisposeWith(Lifetime);
            
            // Initialize runs once after participation starts, and the loading state becomes
            // HasData when it completes.
            participationStarted
                .SelectMany(_ => Initialize())
                .Do(_ =>
                {
                    Constants.DebugBenchmark.Dump("ParticipateTestVm WhenActivated->LoadingDataState.HasData");
                })
                .Subscribe(_ => LoadingDataState = LoadingDataState.HasData);

            // Connecting last starts the shared start signal after all of its subscribers exist.
            participationStarted.Connect().DisposeWith(Lifetime);

            this.WhenActivated((CompositeDisposable d) =>
            {
                Constants.DebugBenchmark.Dump("NavigateToEvent->ParticipateTestVm WhenActivated");
            });
        }
        
        /// <summary>
        /// Read inside the base constructor, which runs before a derived constructor body, so
        /// implementations cannot rely on fields that body assigns.
        /// </summary>
        public abstract IObservable<bool> PreviousQuestionCommandCanExecute { get; }
        public abstract IObservable<bool> NextQuestionCommandCanExecute { get; }

        #endregion

        #region IClassroomEvent

        public TItem Item { get; set; }

        IScheduleStatusItem IQuestionsProcessing.Item => Item;

        public IClassroomMaintainer Classroom { get; }

        public IObservable<Unit> ParticipationStartedSignal { get; }

        private async Task<Unit> Initialize()
        {
            var measure = new SimpleMeasure();

            // Unknown questions and those unsupported for the item type are dropped; AsOrdered
            // keeps the source order while the factory calls may run in parallel, and i + 1 gives
            // each remaining question its 1-based position, e.g. three kept questions get 1, 2 and
            // 3.
            Questions = Item.Data.Questions.Where(q => !q.IsUnknown() && !q.IsUnsupported(Item.Type.Is(CommonScheduleType.Mock)))
                .AsParallel()
                .AsOrdered()
                .Select((q, i) => questionItemVmFactory.Invoke(i + 1, q, Item))
                .VerifyAndCollectToCollection();

            measure.Dump($"Questions resolved(All: {Questions.Count})")
                .Restart();

            // Selection requests from any question are merged; requests for the question already
            // current are skipped, and the 50 ms throttle keeps only the last of a burst. This
            // path does not pass through the isQuestionChanging gate.
            Questions.AsObservableChangeSet()
                .SubscribeOn(RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.TaskpoolScheduler)
                .MergeMany(q => q.RequestSelectionCommand)
                .Where(i => i != CurrentQuestion?.Number)
                .Throttle(TimeSpan.FromMilliseconds(50))
                .SelectMany(ProcessSelection)
                .Subscribe()
                .DisposeWith(Lifetime);

            var submitAttachments = Questions
                .Where(q => q.Answer is AttachmentsAnswerParticipatingStrategy)
                .Select(q => ((AttachmentsAnswerParticipatingStrategy)q.Answer).SubmitAttachments)
                .ToArray();

            measure.Dump("SubmitAttachments subscribed")
                .Restart();

            // Switch keeps only the current question's status stream, so a status change is
            // reported for the selected question alone, throttled to at most one update per 500 ms
            // of quiet.
            this.WhenAnyValue(x => x.CurrentQuestion)
                .Where(x => !x.IsDefault())
                .Select(question =>
                        question.StatusCnx
                            .Select(status => question))
                .Switch()
                .Throttle(TimeSpan.FromMilliseconds(500), RxApp.TaskpoolScheduler)
                .Subscribe(question =>
                {
                    classroomTrackerClient.Send(TrackerEventType.QuestionUpdate,
                        (QuestionStatusUpdateEventMetadata)(ParticipatingQuestionItemBase)question);
                });

            measure.Dump("CurrentQuestion status subscribed")
                .Restart();

            // Any state change of an attachment uploader produces its wait flag; repeated flags
            // are dropped, and IsPendingUserUpload is then recomputed as whether any uploader
            // still needs to wait.
            submitAttachments.AsObservableChangeSet()
                .MergeMany(x => x.StateCnx)
                .Select(s => s.NeedToWaitSubmitting())
                .DistinctUntilChanged()
                .Select(_ => submitAttachments.Any(b => b.State.NeedToWaitSubmitting()))
                .LogInformation(Logger, val => $"{nameof(IsPendingUserUpload)}: {val}")
                .ToPropertyEx(this, x => x.IsPendingUserUpload);

            measure.Dump("SubmitAttachments subscribed")
                .Restart();

            // Published and connected after the auto-finish chain subscribes, so the current
            // status and number reach it from the start.
            var currentQuestionState = this.WhenAnyValue(p => p.CurrentQuestion.Status, p2 => p2.CurrentQuestion.Number)
                .Publish();

            // True while the selected question's answer type is not Text, so finishing is held
            // back while the user is on a text answer.
            var isNotTextEditing = currentQuestionState
                .Select(x => Questions.FirstOrDefault(q => q.Number == x.Item2))
                .Where(x => !x.IsDefault())
                .Select(x => x.AnswerType != TestAnswerType.Text)
                .DistinctUntilChanged();

            // Fires once when the schedule time has passed; together with subsTime it ends the
            // auto-finish chain.
            var scheduleTime = this.WhenAnyValue(p => p.Item.TimeState)
                .Where(ts => ts == ScheduleTimeState.HasPassed)
                .Select(_ => true)
                .Take(1);

            // Fires once when the submit state leaves Intact, i.e. submission has started or
            // completed.
            var subsTime = this.WhenAnyValue(p => p.Item.Status.SubmitState)
                .Where(ts => ts != SubmitState.Intact)
                .Select(_ => true)
                .Take(1);

            measure.Dump("Commands created")
                .Restart();

            // CombineLatest emits only after every question's status stream has produced a value,
            // and then on each change; when all are executed the state is raised.
            Questions.Select(x => x.StatusCnx)
                .CombineLatest()
                .Select(statuses => statuses.All(x => x.IsExecuted()))
                .DistinctUntilChanged()
                .Where(x => x)
                .Subscribe(_ =>
                {
                    // The comparison uses the enum order, so a state already beyond
                    // AllQuestionsAnswered is never lowered.
                    if (Item.Status.ParticipateState < ParticipateState.AllQuestionsAnswered)
                    {
                        Item.Status.ParticipateState = ParticipateState.AllQuestionsAnswered;
                    }
                })
                .DisposeWith(Lifetime);

            measure.Dump("statuses subscribed")
                .Restart();

            // Invokes FinishByUserCommand once, after the input throttle, when all questions are
            // answered and the selected question is not a text answer; if the schedule time passes
            // or submission starts first, the chain ends without finishing.
            this.WhenAnyValue(p => p.Item.Status.ParticipateState)
                .TakeUntil(scheduleTime)
                .TakeUntil(subsTime)
                .CombineLatest(isNotTextEditing, (state, notTextEditing) => state == ParticipateState.AllQuestionsAnswered && notTextEditing)
                .Where(x => x)
                .Take(1)
                .ToSignal()
                .Throttle(Constants.InputThrottle)
                .LogInformation(Logger, _ => "FinishByUserCommand auto invoked")
                .InvokeCommand(Classroom.FinishByUserCommand)
                .DisposeWith(Lifetime);

            currentQuestionState.Connect().DisposeWith(Lifetime);

            measure.Dump("cacheSync.Init start")
                .Restart();

            // Init receives the joined-at time of the classroom along with the item and the built
            // questions.
            var (isNewAttempt, data) = await cacheSync.Init(Item, Questions, Classroom.JoinedAt);

            measure.Dump("cacheSync.Init complete");

            // Only for a new attempt are the question view models updated from the cache.
            if (isNewAttempt)
            {
                cacheSync.UpdateQuestionsFromCache();
            }

            measure.Dump("cacheSync.Init UpdateQuestionsFromCache");

            // The sync mode depends on whether the schedule type is Live.
            cacheSync.StartSync(Item.Type.Is(CommonScheduleType.Live));

            measure.Dump("cacheSync.Init cacheSync.StartSync");

            // Selects the first question not executed, or question 1 when all are; the returned
            // task is not awaited, so Initialize completes without waiting for the selection.
            var number = Questions.FirstOrDefault(q => !q.Status.IsExecuted())?.Number ?? 1;

            _ = SetCurrentTo(number);

            return Unit.Default;
        }
        #endregion

        #region IParticipateTestVm

        [Reactive]
        public IReadOnlyCollection<IParticipatingQuestionItem> Questions { get; private set; } = null!;

        [Reactive]
        public IParticipatingQuestionItem CurrentQuestion { get; private set; } = null!;

        [ObservableAsProperty]
        public bool IsPendingUserUpload { get; }
        
        public ReactiveCommand<QuestionChangeRequest, Unit> ChangeQuestionCommand { get; }
        public ReactiveCommand<Unit, Unit> NextQuestionCommand { get; }
        public ReactiveCommand<Unit, Unit> PreviousQuestionCommand { get; }

        [ObservableAsProperty]
        public bool NextQuestionCanExecute { get; }

        [ObservableAsProperty]
        public bool PreviousQuestionCanExecute { get; }

        public async Task<Guid> PerformSubmitResults(SubmitResultParameter parameter,
            Func<ErrorCodes, Task>? errorHandler = null)
        {
            // Stopping sync with the completion time yields the request that is submitted.
            var request = (SubmitTestRequest) await cacheSync.StopSync(parameter.CompletedAt);

            var response = await RequestAsync(() => testService.Submit(request), async error =>
            {
                // The local cache is cleared on an error the server reports, but kept when no error
                // code comes back (a network failure), so the answers can be submitted again. It is
                // also cleared after success. On any error, Guid.Empty is returned to the caller.
                if (error != ErrorCodes.Unknown)
                {
                    await cacheSync.Clear();
                }

                if (!errorHandler.IsDefault())
                {
                    await errorHandler.Invoke(error);
                }
            });

            // A default response means the request failed and the error callback above has already
            // run.
            if (response.IsDefault())
            {
                return Guid.Empty;
            }

            await cacheSync.Clear();

            return response.Id;
        }

        public async Task PerformCleanup()
        {
            // Cleanup applies only to the current question, and only when its answer uses an
            // attachments strategy.
            var attachmentsStrategy = (CurrentQuestion as IAnswerParticipatingStrategyQuestionItem)?.Answer as IAttachmentsAnswerParticipatingStrategy;

            if (attachmentsStrategy == null)
            {
                return;
            }

            // A missing uploader is treated as already cleaned up.
            await (attachmentsStrategy.SubmitAttachments?.PerformCleanup() ?? Task.CompletedTask);
            return;
        }

        #endregion

        #region IParticipatedTestVm

        private async Task<Unit> ProcessSelection(int number)
        {
            // Wraps out-of-range numbers: with 5 questions, 0 becomes 5 and 6 becomes 1, so
            // Previous from the first question goes to the last and Next from the last goes to the
            // first.
            number = number < 1 ? Questions.Count : number > Questions.Count ? 1 : number;

            await SetCurrentTo(number, CurrentQuestion);

            return Unit.Default;
        }

        private async Task SetCurrentTo(int number, IParticipatingQuestionItem? current = null)
        {
            // An unmatched number leaves the selection unchanged and sends no tracker event.
            var toSet = Questions.FirstOrDefault(q => q.Number == number);

            if (toSet.IsDefault())
            {
                return;
            }

            // Releasing the old question, selecting the new one and assigning CurrentQuestion
            // happen together on the main thread; the assignment triggers the status and state
            // observers set up in Initialize.
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                current?.ReleaseSelected();
                toSet.SetSelected();
                CurrentQuestion = toSet;
            });

            // The cache sync follows the answer of the newly selected question.
            cacheSync.Track(toSet.Answer);

            // The selection event is sent on the thread pool without being awaited, so a slow send
            // does not delay navigation.
            Task.Run(() => classroomTrackerClient.Send(TrackerEventType.QuestionSelect,
                (QuestionSelectEventMetadata)(SelectableQuestionItemBase)toSet));
        }

        #endregion

        #region IParticipateViewModel
        /// <summary>
        /// Set to HasData once Initialize finishes after participation starts.
        /// </summary>
        [Reactive]
        public LoadingDataState LoadingDataState { get; set; }

        public ReactiveCommand<Unit, Unit> RetryCommand { get; }

        public abstract Task PerformFinalNavigation(Guid resultId);

        public abstract Task NavigateToEvent();

        #endregion
    }
}
