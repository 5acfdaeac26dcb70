/*
 * Caches per-event grades for the current role, using one grade-service request per cache fill.
 * Each subject's applied event grades are flattened into a single sequence. Every grade is tagged
 * with its subject's name before the whole set is attached to the first requested interval. Items
 * are matched to intervals by their begin and end times, and lookup by a single key is not
 * supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Helpers.PeriodicContainer;
using SylaLia.V2.Models;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.V2.Services.Schedule;

namespace SylaLia.V2.Repositories
{
    public class EventsGradesRepository
        : ItemsCachedRepository<Guid, EventGradeData>
        , IRoleResource
    {
        private readonly IGradeService gradeService;
        private readonly IApiHandlerService apiHandlerService;
        private readonly IAccountService accountService;

        public EventsGradesRepository(
            IGradeService gradeService,
            IApiHandlerService apiHandlerService,
            ITemporalDbCache<Guid, EventGradeData> dbCache,
            IPeriodicContainer periodicContainer,
            IAccountService accountService)
            : base(dbCache, periodicContainer, false, TimeSpan.FromSeconds(20))
        {
            this.gradeService = gradeService;
            this.apiHandlerService = apiHandlerService;
            this.accountService = accountService;
        }

        /// <summary>
        /// An item belongs to an interval when Includes accepts the item's own begin-to-end span.
        /// </summary>
        protected override bool IsItemBoundedByInterval(EventGradeData item, DateTimeInterval interval)
        {
            return interval.Includes(new DateTimeInterval(item.BeginTime, item.EndTime));
        }

        protected override async Task<IntervalItemsResults<Guid, EventGradeData>> GetRemoteItems(IList<DateTimeInterval> intervals)
        {
            // With no current role there is no student id to ask for, so an empty result is
            // returned without calling the API.
            if (accountService.CurrentRole.IsDefault())
            {
                return IntervalItemsResults<Guid, EventGradeData>.FromEmpty();
            }

            var request = new GetStudentGradesRequest
            {
                StudentIds = new List<Guid> { accountService.CurrentRole.Id },
            };

            var response = await apiHandlerService.TryRequestAsync(ct => gradeService.GetStudentGrades(request, ct));

            if (!response.IsSuccessful)
            {
                response.LogErrors();
                return IntervalItemsResults<Guid, EventGradeData>.Faulted;
            }

            // The result selector receives the subject entry (named r here) and each event grade,
            // so Supplement copies that subject's name onto the grade.
            var items = response.Result.SelectMany(r => r.SubjectGrades)
                .SelectMany(sg => sg.AppliedEventsGrades, (r, eg) => Supplement(eg, r));

            return IntervalItemsResults<Guid, EventGradeData>.FromResult(
                new[] { IntervalItemsResult<EventGradeData>.FromItems(intervals.First(), items) },
                null);
        }

        protected override Task<EventGradeData> GetRemoteItemByKey(Guid key)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Changes and returns the same grade object, not a copy.
        /// </summary>
        private static EventGradeData Supplement(EventGradeData item, SubjectWithGradesResponse response)
        {
            item.SubjectName = response.SubjectName;
            return item;
        }
    }
}
