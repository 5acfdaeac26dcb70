/*
 * Loads schedule events per requested interval from the schedule service and resolves single
 * events by trying each event type. Interval requests run concurrently, one API call per interval.
 * Each response becomes a faulted or filled result for its own interval, and deleted entry ids
 * from all successful responses are gathered into one list. Lookup by key asks the adaptor for a
 * test, homework and lesson with that id at once and keeps the first non-default answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Helpers.PeriodicContainer;
using SylaLia.V2.Models;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.V2.Services.Schedule;
using DynamicData;

namespace SylaLia.V2.Repositories
{
    public class ScheduleRepository
        : ItemsCachedRepository<Guid, ScheduleEventData>
        , IRoleResource
    {
        private readonly IScheduleService scheduleService;
        private readonly IApiHandlerService apiHandlerService;
        private readonly IScheduleEventDataAdaptor scheduleEventDataAdaptor;

        public ScheduleRepository(
            IScheduleService scheduleService,
            IScheduleEventDataAdaptor scheduleEventDataAdaptor,
            IApiHandlerService apiHandlerService,
            ScheduleCacheHandler dbCache,
            IPeriodicContainer periodicContainer)
            : base(dbCache, periodicContainer, false, TimeSpan.FromSeconds(10))
        {
            this.scheduleService = scheduleService;
            this.scheduleEventDataAdaptor = scheduleEventDataAdaptor;
            this.apiHandlerService = apiHandlerService;
        }

        protected override bool IsItemBoundedByInterval(ScheduleEventData item, DateTimeInterval interval)
        {
            return interval.Includes(new DateTimeInterval(item.ScheduledAt, item.EndTime));
        }

        protected override async Task<IntervalItemsResults<Guid, ScheduleEventData>> GetRemoteItems(IList<DateTimeInterval> intervals)
        {
            // Interval bounds are sent as UTC; ToList starts every request before they are awaited
            // together.
            var remoteRequests = intervals
                .Select(p => apiHandlerService.TryRequestAsync(ct => scheduleService.GetSchedule(p.BeginTime.UtcDateTime, p.EndTime.UtcDateTime, ct)))
                .ToList();

            var responses = await Task.WhenAll(remoteRequests);

            var results = new List<IntervalItemsResult<ScheduleEventData>>();
            var deletedIds = new List<Guid>();

            foreach (var response in responses)
            {
                // Task.WhenAll keeps input order, so a response's index in responses is the index
                // of the interval it was requested for.
                var interval = intervals[responses.IndexOf(response)];
                if (!response.IsSuccessful)
                {
                    response.LogErrors();
                    results.Add(IntervalItemsResult<ScheduleEventData>.Faulted(interval));
                    continue;
                }

                // AsSingleArray wraps the response result in a one-element array for FromItems.
                results.Add(IntervalItemsResult<ScheduleEventData>.FromItems(interval, response.Result.AsSingleArray()));
                if (!response.Result.DeletedEntries.IsNullOrEmpty())
                {
                    deletedIds.AddRange(response.Result.DeletedEntries);
                }
            }

            // Deleted ids come only from successful responses; the list may be empty but is never
            // null.
            return IntervalItemsResults<Guid, ScheduleEventData>.FromResult(results, deletedIds);
        }

        protected override async Task<ScheduleEventData> GetRemoteItemByKey(Guid key)
        {
            var code = new List<Task<ScheduleEventData>>
            {
                scheduleEventDataAdaptor.Get(ScheduleEventType.Test, key),
                scheduleEventDataAdaptor.Get(ScheduleEventType.Homework, key),
                scheduleEventDataAdaptor.Get(ScheduleEventType.Lesson, key),
            };

            var results = await Task.WhenAll(code);
            // The search runs in the order test, homework, lesson and returns the default value
            // when no type found the key.
            return results.FirstOrDefault(x => !x.IsDefault());
        }
    }
}
