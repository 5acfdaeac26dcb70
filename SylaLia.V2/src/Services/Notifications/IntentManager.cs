/*
 * Routes a notification intent to the first strategy that accepts it, and completes without doing
 * anything when the intent counts as default by IsDefault or when no strategy accepts it. The
 * three schedule strategies share one base. That base accepts an intent by event type and a
 * non-default event id. It looks the event up in the loaded user schedule first; failing that, it
 * builds an item from event data fetched by type and id. It then runs that item's open-details
 * command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.ItemsSources;
using SylaLia.V2.Models.Notifications;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services.Schedule;

namespace SylaLia.V2.Services.Notifications
{
    /// <summary>
    /// Hands the intent to the first strategy that claims it; an intent nobody claims is dropped.
    /// </summary>
    public class IntentManager : IIntentManager
    {
        /// <summary>
        /// Strategies are asked in enumeration order, so when two of them accept the same intent,
        /// the earlier one wins.
        /// </summary>
        private readonly IEnumerable<IIntentStrategy> strategies;

        public IntentManager(IEnumerable<IIntentStrategy> strategies)
        {
            this.strategies = strategies;
        }

        public Task Perform(IIntentInfo info)
        {
            if (info.IsDefault()) return Task.CompletedTask;

            // The ?? covers two cases: no accepting strategy, where the ?. yields null, and a
            // strategy whose Handle returns null. Either way the caller gets a Task to await.
            return strategies.FirstOrDefault(s => s.IsApplicableFor(info))?.Handle(info) ?? Task.CompletedTask;
        }
    }

    /// <summary>
    /// Opens the details of the schedule event the intent names: the loaded schedule item when
    /// there is one, otherwise one built from event data fetched by type and id.
    /// </summary>
    public abstract class OpenScheduleEventStrategy : IIntentStrategy
    {
        private readonly ScheduleEventType eventType;
        private readonly IUserScheduleSource scheduleSource;
        private readonly IScheduleEventDataAdaptor scheduleEventDataAdaptor;
        private readonly Func<ScheduleEventData, IScheduleTimeItem> scheduleItemVmFactory;

        protected OpenScheduleEventStrategy(ScheduleEventType eventType,
                                            IUserScheduleSource scheduleSource,
                                            IScheduleEventDataAdaptor scheduleEventDataAdaptor,
                                            Func<ScheduleEventData, IScheduleTimeItem> scheduleItemVmFactory)
        {
            this.eventType = eventType;
            this.scheduleSource = scheduleSource;
            this.scheduleEventDataAdaptor = scheduleEventDataAdaptor;
            this.scheduleItemVmFactory = scheduleItemVmFactory;
        }

        /// <summary>
        /// Both checks must pass, so an intent of the right type with a default EventId is accepted
        /// by none of the three subclasses.
        /// </summary>
        public bool IsApplicableFor(IIntentInfo info) => info.ScheduleEventType == eventType && !info.EventId.IsDefaultStruct();

        public async Task Handle(IIntentInfo info)
        {
            // A failure in this lookup or in the adaptor call is not caught here, so it faults the
            // Task that Perform returns.
            var item = await scheduleSource.FindByKeyAsync(info.EventId);

            if (item.IsDefault())
            {
                var data = await scheduleEventDataAdaptor.Get(eventType, info.EventId);
                // When the adaptor also returns default data, item becomes null and nothing is
                // opened.
                item = data.IsDefault() ? null : scheduleItemVmFactory(data);
            }

            if (item is not null)
            {
                // Awaiting the command waits until its execution has finished.
                await item.OpenDetailsCommand.Execute();
            }
        }
    }

    /// <summary>
    /// Each subclass only fixes the event type; the lookups and the opening all happen in the base.
    /// </summary>
    public class OpenLessonStrategy : OpenScheduleEventStrategy
    {
        public OpenLessonStrategy(IUserScheduleSource scheduleSource, IScheduleEventDataAdaptor scheduleEventDataAdaptor, Func<ScheduleEventData, IScheduleTimeItem> scheduleItemVmFactory)
            : base(ScheduleEventType.Lesson, scheduleSource, scheduleEventDataAdaptor, scheduleItemVmFactory) { }
    }

    public class OpenTestStrategy : OpenScheduleEventStrategy
    {
        public OpenTestStrategy(IUserScheduleSource scheduleSource, IScheduleEventDataAdaptor scheduleEventDataAdaptor, Func<ScheduleEventData, IScheduleTimeItem> scheduleItemVmFactory)
            : base(ScheduleEventType.Test, scheduleSource, scheduleEventDataAdaptor, scheduleItemVmFactory) { }
    }

    public class OpenHomeworkStrategy : OpenScheduleEventStrategy
    {
        public OpenHomeworkStrategy(IUserScheduleSource scheduleSource, IScheduleEventDataAdaptor scheduleEventDataAdaptor, Func<ScheduleEventData, IScheduleTimeItem> scheduleItemVmFactory)
            : base(ScheduleEventType.Homework, scheduleSource, scheduleEventDataAdaptor, scheduleItemVmFactory) { }
    }
}
