/*
 * Homework entry in the schedule, with a status object and a time manager built from an injected
 * factory. Its timing is measured from the fixed StartTime, and its time to end is based on
 * ParticipateInterval. Opening details pushes the homework processing page, then records the item
 * as visited in the local cache. At construction, the cache is also read once to set the initial
 * visited flag. Dispose releases the time manager before the base class.
 */
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.V2.ViewModels.Questions;
using SylaLia.Views.Classroom;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs.Schedule;
using ReactiveUI;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace SylaLia.V2.ViewModels
{
    public class HomeworkItemVm : ScheduleItemVm, ISubmitUnitInfo
    {
        private readonly ScheduleTimeManager timeManager;

        public HomeworkItemVm(
            HomeworkData data,
            Func<HomeworkItemVm, HomeworkProcessingVm> homeworkDetailsVmFactory,
            Func<IScheduleTimeItem, ScheduleTimeCustomActions, ScheduleTimeManager> scheduleTimeManager,
            IDbCache<Guid, VisitedItem> visitedCache,
            INavigationService navigationService)
        {
            Status = new HomeworkStatusVm();
            // Data is assigned here, before the time manager factory receives this, so the manager
            // gets an item that already holds its data.
            ValidateWith(data);

            // No custom time actions are passed for homework.
            timeManager = scheduleTimeManager(this, null);

            OpenDetailsCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // Navigate yields a task of a task: the outer await gets the inner task, and the
                // inner await waits for navigation to finish. If navigation throws, the item is
                // not marked visited.
                await await navigationService
                    .Navigate(NavigationRequest<HomeworkProcessingVm>.Push(() => Task.FromResult(homeworkDetailsVmFactory(this))));
                await visitedCache.AddOrUpdate(new VisitedItem(Id));
                IsVisited = true;
            }, null, null);

            // The flag is set either way: true if the cache holds any non-default entry for Id,
            // otherwise false.
            Observable
                .FromAsync(() => visitedCache.GetByKeyAsync(Id))
                .Select(i => !i.IsDefault())
                .Subscribe(x => IsVisited = x);
        }

        public HomeworkData Data { get; private set; }

        public HomeworkStatusVm Status { get; }

        public void ValidateWith(HomeworkData data)
        {
            base.ValidateWith(data);
            Data = data;
        }

        public override IObservable<Unit> Refresh =>
            this.WhenAnyValue(p => p.EndTime).ToSignal();

        public override void UpdateTimeState(DateTimeOffset now) => TimeState = SchedulePeriodsEx.TimeState(this, now);

        /// <summary>
        /// Whole seconds since StartTime, because ToUnixTimeSeconds drops fractions. Example: start
        /// 10:00:00 and now 10:05:30 give 330 s. Outside the ongoing period the result is zero.
        /// </summary>
        public override TimeSpan GetPassedPeriodFromStart(DateTimeOffset now) =>
            !TimeState.IsInOngoingPeriod()
                ? TimeSpan.Zero
                : TimeSpan.FromSeconds(now.ToUnixTimeSeconds() - StartTime.ToUnixTimeSeconds());

        /// <summary>
        /// Example: an interval of 3600 s with 330 s passed gives 3270 s. The result is not floored
        /// at zero.
        /// </summary>
        public override TimeSpan TimePeriodToEnd =>
            TimeState != ScheduleTimeState.Started
            && TimeState != ScheduleTimeState.IsEnding
                ? TimeSpan.Zero
                : TimeSpan.FromSeconds(ParticipateInterval.TotalSeconds - TimeInfo.PassedPeriodFromStart.TotalSeconds);

        public SubmitType SubmitType => SubmitType.Attachment;

        /// <summary>
        /// The prefix is "hw" followed by the item Id.
        /// </summary>
        public string FilePrefix => $"hw{Id}";

        public override void Dispose()
        {
            timeManager.Dispose();
            base.Dispose();
        }
    }
}
