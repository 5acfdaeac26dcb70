/*
 * Lesson entry in the schedule. Its timing is measured from the fixed StartTime, and its time to
 * end is based on ParticipateInterval. A time manager comes from an injected factory and is
 * released on Dispose. Opening details pushes the lesson details page, then records the item as
 * visited in the local cache. The cache is read once at construction, and only a hit changes the
 * visited flag.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.Views.Classroom;
using Campus.API.V2.RestClient.DTOs.Schedule;
using ReactiveUI;
using Xamarin.Forms;

namespace SylaLia.V2.ViewModels
{
    public class LessonItemVm : ScheduleItemVm
    {
        private readonly ScheduleTimeManager timeManager;

        public LessonItemVm(
            LessonData data,
            Func<IScheduleTimeItem, ScheduleTimeCustomActions, ScheduleTimeManager> scheduleTimeManager,
            Func<LessonItemVm, LessonDetailsVm> lessonDetailsVmFactory,
            IDbCache<Guid, VisitedItem> visitedCache,
            INavigationService navigationService)
        {
            ValidateWith(data);

            // No custom time actions are passed for lessons.
            timeManager = scheduleTimeManager(this, null);

            OpenDetailsCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // The outer await yields the navigation task, and the inner await waits for it to
                // complete. The visited mark is written only after navigation succeeds.
                await await navigationService
                    .Navigate(NavigationRequest<LessonDetailsVm>.Push(() => Task.FromResult(lessonDetailsVmFactory(this))));
                await visitedCache.AddOrUpdate(new VisitedItem(Id));
                IsVisited = true;
            }, null, null);

            // Only a non-default entry sets IsVisited. A miss leaves any value already set
            // untouched, so this read never clears the flag.
            Observable
                .FromAsync(() => visitedCache.GetByKeyAsync(Id))
                .Where(i => !i.IsDefault())
                .Subscribe(_ => IsVisited = true);
        }

        public LessonData Data { get; private set; }

        public void ValidateWith(LessonData data)
        {
            base.ValidateWith(data);

            // The base class is always validated with the given data, but a default value does not
            // replace the Data already held.
            if (data.IsDefault() == false)
            {
                Data = data;
            }
        }

        /// <summary>
        /// Refresh fires whenever StartTime changes.
        /// </summary>
        public override IObservable<Unit> Refresh =>
            this.WhenAnyValue(p => p.StartTime).ToSignal();

        public override void UpdateTimeState(DateTimeOffset now) => TimeState = SchedulePeriodsEx.TimeState(this, now);

        /// <summary>
        /// Whole seconds since StartTime while Started or IsEnding, otherwise zero. Example:
        /// 10:00:00 to 10:02:15 gives 135 s.
        /// </summary>
        public override TimeSpan GetPassedPeriodFromStart(DateTimeOffset now) =>
            TimeState != ScheduleTimeState.Started && TimeState != ScheduleTimeState.IsEnding
                ? TimeSpan.Zero
                : TimeSpan.FromSeconds(now.ToUnixTimeSeconds() - StartTime.ToUnixTimeSeconds());

        /// <summary>
        /// Example: an interval of 2700 s with 135 s passed gives 2565 s. The result is not floored
        /// at zero.
        /// </summary>
        public override TimeSpan TimePeriodToEnd =>
            TimeState != ScheduleTimeState.Started && TimeState != ScheduleTimeState.IsEnding
                ? TimeSpan.Zero
                : TimeSpan.FromSeconds(ParticipateInterval.TotalSeconds - TimeInfo.PassedPeriodFromStart.TotalSeconds);

        public override void Dispose()
        {
            timeManager.Dispose();
            base.Dispose();
        }
    }
}
