/*
 * Schedule entry for a test that merges the test data, its cached status and participation
 * records, and the schedule time state into one answer: whether the user can join. The constructor
 * wires it all up. A time manager ticks the time state, and status changes are written back to the
 * cache. It also sets up navigation to the details page and loads the status once. Join
 * eligibility is published as a replayed stream. Dispose stops the time manager before the base
 * cleanup.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using SylaLia.V2.Models.Test;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Models;
using ReactiveUI;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.Views.Classroom;
using Serilog;

namespace SylaLia.V2.ViewModels
{
    public class TestItemVm : ScheduleItemVm, 
        IScheduleStatusItem,
        IVmFor<TestData>, 
        IStartTimeItem
    {
        /// <summary>
        /// Both caches are keyed by the test Id; UpdateStatus reads both, and only the status cache
        /// is written.
        /// </summary>
        private readonly IDbCache<Guid, TestStatusPlain> testStatusCache;
        private readonly IDbCache<Guid, ParticipateTestPlain> participateTestCache;
        /// <summary>
        /// Kept only so Dispose can stop it.
        /// </summary>
        private readonly IDisposable timeManager;

        public TestItemVm(
            TestData testData,
            Func<IScheduleTimeItem, ScheduleTimeCustomActions, ScheduleTimeManager> scheduleTimeManager,
            Func<TestItemVm, TestDetailsVm> testDetailsVmFactory,
            INavigationService navigationService,
            IDbCache<Guid, TestStatusPlain> testStatusCache,
            IDbCache<Guid, ParticipateTestPlain> participateTestCache,
            IVisitUpdater visitUpdater)
        {
            this.testStatusCache = testStatusCache;
            this.participateTestCache = participateTestCache;

            // Status must exist before the subscriptions below attach to Status.Changed.
            Status = new TestStatusVm();
            ValidateWith(testData);

            // The per-second action is a no-op, so ticks only drive the shared time-state updates.
            timeManager = scheduleTimeManager(this, new ScheduleTimeCustomActions
            {
                Seconds = () => { }
            });
            
            // A burst of changes within 500 ms turns into one cache write of the latest state.
            Status.Changed
                .Throttle(TimeSpan.FromMilliseconds(500))
                .Subscribe(async _ => await testStatusCache.AddOrUpdate((TestStatusPlain)this));

            OpenDetailsCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // Navigate yields a task of a task: the first await gets the inner task, and the
                // second waits for it. The visit is recorded only after navigation finishes.
                await await navigationService.Navigate(NavigationRequest<TestDetailsVm>.Push(
                    async () => testDetailsVmFactory(this)));

                visitUpdater.Visit(this);
            });
            
            // Loads the status once at construction; errors are logged, not thrown.
            Observable.FromAsync(async () =>
            {
                await UpdateStatus();
            }).SubscribeWithErrorLogging();

            // Drops notifications that have no sender and casts the sender back to the status
            // object.
            var statusData = Status.Changed
                .Where(s => s?.Sender != null)
                .Select(s => (TestStatusVm)s.Sender);

            // CombineLatest emits only once both time state and status have produced a value.
            // DistinctUntilChanged drops repeats, and Replay(1) with Connect gives late
            // subscribers the last result at once.
            CanJoinObservable =
                this
                    .WhenAnyValue(x => x.TimeState)
                    .CombineLatest(statusData, CanParticipate)
                    .LogInformation(x => $"Test {Name} CanJoin changed to \"{x}\"")
                    .DistinctUntilChanged()
                    .Replay(1);

            ((IConnectableObservable<bool>)CanJoinObservable).Connect();

            visitUpdater.Update(this);
        }

        public async Task UpdateStatus()
        {
            var participateTestData = await participateTestCache.GetByKeyAsync(Id);
            var testStatusData = await testStatusCache.GetByKeyAsync(Id);
            // The status record is checked against the participation record only when a status
            // record exists.
            testStatusData?.ValidateStatus(participateTestData);

            Status.ValidateWith(testStatusData);
        }

        private bool CanParticipate(ScheduleTimeState timeState, TestStatusVm status)
        {
            Logger.Information("CanParticipate: TimeState - {TimeState}, Status - {Status}", timeState, status);

            // Invalid data or a cache that isn't ready always blocks joining.
            if (status.InvalidData || !status.CacheState.IsReady())
            {
                return false;
            }

            // All three must hold. A test in state CanContinue passes the time check even outside
            // the join period, so it can be rejoined later.
            return status.ParticipateState.CanParticipate(Type.Is(CommonScheduleType.Mock)) &&
                   CanJoinWithSubmitState(status.SubmitState) &&
                   (CanJoinWithTimeState(timeState) || status.ParticipateState == ParticipateState.CanContinue);
        }

        protected virtual bool CanJoinWithSubmitState(SubmitState submitState)
        {
            return submitState == SubmitState.Intact;
        }

        protected virtual bool CanJoinWithTimeState(ScheduleTimeState timeState)
        {
            return timeState.IsInCanJoinPeriod();
        }

        public void ValidateWith(TestData testData)
        {
            base.ValidateWith(testData);

            Data = testData;
        }

        public void ValidateWith(TestPastEvent pastEvent)
        {
            // Set only when it differs, so an already submitted test is left untouched.
            if (Status.SubmitState != SubmitState.Submitted)
            {
                Status.SubmitState = SubmitState.Submitted;
            }
        }

        public TestData Data { get; private set; }
        public TestStatusVm Status { get; }
        /// <summary>
        /// Emits a refresh signal whenever StartTime changes.
        /// </summary>
        public override IObservable<System.Reactive.Unit> Refresh => this.WhenAnyValue(p => p.StartTime).ToSignal();
        public IObservable<bool> CanJoinObservable { get; }

        public override void UpdateTimeState(DateTimeOffset now)
        {
            TimeState = SchedulePeriodsEx.TimeState(this, now);
        }

        public override TimeSpan GetPassedPeriodFromStart(DateTimeOffset now)
        {
            // Counts in whole Unix seconds: a start at 10:00:00 and now at 10:05:30 gives 330 s.
            // Outside Started or IsEnding the result is zero.
            return TimeState == ScheduleTimeState.Started || TimeState == ScheduleTimeState.IsEnding
                ? TimeSpan.FromSeconds(now.ToUnixTimeSeconds() - StartTime.ToUnixTimeSeconds())
                : TimeSpan.Zero;
        }

        /// <summary>
        /// Remaining time is the participation interval minus the elapsed period, e.g. 3600 − 330 =
        /// 3270 s.
        /// </summary>
        public override TimeSpan TimePeriodToEnd =>
            TimeState == ScheduleTimeState.Started || TimeState == ScheduleTimeState.IsEnding
                ? TimeSpan.FromSeconds(ParticipateInterval.TotalSeconds - TimeInfo.PassedPeriodFromStart.TotalSeconds)
                : TimeSpan.Zero;

        public override void Dispose()
        {
            // Stops the time ticks before the base class is disposed.
            timeManager.Dispose();
            base.Dispose();
            Logger.Information("{Name} is disposed", Name);
        }
    }
}
