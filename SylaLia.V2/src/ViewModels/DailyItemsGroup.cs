/*
 * Keeps one day's items as a bindable collection, sorted by start time and fed by a DynamicData
 * group keyed by local date. Grouping supplies that key and Factory wraps each group. The
 * constructor binds the group's live cache, Dispose stops the binding, and ToString labels the day
 * relative to today.
 */
using SylaLia.V2.Models.Schedule;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using System;
using System.Reactive.Linq;
using Campus.Common.SharedHelpers.Resources;

namespace SylaLia.V2.ViewModels
{
    /// <summary>
    /// Class that groups items by a date they occur.
    /// </summary>
    public class DailyItemsGroup<TItem> : ObservableCollectionExtended<TItem>, IDisposable
        where TItem : IStartTimeItem
    {
        private readonly IDisposable lifetime;

        /// <summary>
        /// Creates grouped items by start date.
        /// </summary>
        public static Func<TItem, DateTime> Grouping => x => x.StartTime.LocalDateTime.Date;

        private static string GetDateName(DateTime date)
        {
            // Day offset from today, for example: tomorrow gives 1 and yields the Tomorrow label
            // plus the short date, while two days ahead gives 2 and falls through to the full date
            // format.
            var numDays = (int)Math.Round((date.Date - DateTime.Now.Date).TotalDays);
            switch (numDays)
            {
            case 1: return Localize.Tomorrow + ", " + date.ToString(Localize.ScheduleShortDateFormat);
            case 0: return Localize.Today + ", " + date.ToString(Localize.ScheduleShortDateFormat);
            case -1: return Localize.Yesterday + ", " + date.ToString(Localize.ScheduleShortDateFormat);
            default: 
                    return date.ToString(Localize.ScheduleDateFormat);
            }
        }

        private DailyItemsGroup(IGroup<TItem, Guid, DateTime> grouping)
        {
            Date = grouping.Key;
            // Cache changes are re-sorted by StartTime and applied on the main thread, since the
            // UI binds to this collection; the subscription lasts until Dispose.
            this.lifetime = grouping.Cache.Connect()
                .Sort(SortExpressionComparer<TItem>.Ascending(i => i.StartTime))
                .ObserveOn(RxApp.MainThreadScheduler).Bind(this)
                .Subscribe();
        }

        public static Func<IGroup<TItem, Guid, DateTime>, DailyItemsGroup<TItem>> Factory => x => new DailyItemsGroup<TItem>(x);

        public DateTime Date { get; }

        public void Dispose() => this.lifetime.Dispose();

        public override string ToString() => GetDateName(Date);
    }
}
