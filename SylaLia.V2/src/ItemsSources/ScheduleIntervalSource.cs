/*
 * Interval source type for schedule events; it passes the initial interval and the full schedule
 * source to IntervalSource. Its interface also holds static helpers that build a polling window
 * around the current time.
 */
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ItemsCache;
using System;

namespace SylaLia.V2.ItemsSources
{
    public interface IScheduleIntervalSource : IIntervalSource<Guid, ScheduleEventData, IScheduleTimeItem>
    {
        private static DateTimeOffset PollingStartTime
        {
            get
            {
                var polling = DateTimeOffset.Now;
                // The start is now minus POLLING_PAST_TIMESPAN, cut back to midnight; with a
                // two-day span, a call at 10:30 gives the start of the day two days earlier.
                polling = polling.Subtract(Constants.POLLING_PAST_TIMESPAN);

                return polling.Date;
            }
        }

        private static DateTimeOffset PollingEndTime
        {
            get
            {
                var polling = DateTimeOffset.Now;
                polling = polling.Add(Constants.POLLING_FUTURE_TIMESPAN);

                // Also cut back to midnight, so the end is the start of the day the future span
                // reaches, not that exact moment.
                return polling.Date;
            }
        }

        static DateTimeInterval PollingInterval => new DateTimeInterval(PollingStartTime, PollingEndTime);
    }

    public class ScheduleIntervalSource : IntervalSource<Guid, ScheduleEventData, IScheduleTimeItem>, IScheduleIntervalSource
    {
        public ScheduleIntervalSource(DateTimeInterval initialInterval, IItemsSource<Guid, ScheduleEventData, IScheduleTimeItem> fullSource)
            : base(initialInterval, fullSource) { }
    }
}
