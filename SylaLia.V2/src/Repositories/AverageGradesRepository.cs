/*
 * Supplies the student's average grades to the interval-cached repository base by fetching the
 * whole list from the grade service. A cache fill makes one API call and attaches the full result
 * to the first requested interval. A lookup by key repeats the same list call and picks the
 * matching entry. Failed calls are logged and reported as a faulted result or null.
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

namespace SylaLia.V2.Repositories
{
    public class AverageGradesRepository
        : ItemsCachedRepository<Guid, AverageGradesItemModel>
        , IRoleResource
    {
        private readonly IGradeService gradeService;
        private readonly IApiHandlerService apiHandlerService;

        public AverageGradesRepository(
            IGradeService gradeService,
            IApiHandlerService apiHandlerService,
            ITemporalDbCache<Guid, AverageGradesItemModel> dbCache,
            IPeriodicContainer periodicContainer)
            : base(dbCache, periodicContainer, false, TimeSpan.FromSeconds(20))
        {
            this.gradeService = gradeService;
            this.apiHandlerService = apiHandlerService;
        }

        /// <summary>
        /// Average grades carry no time range, so every item counts as belonging to any interval.
        /// </summary>
        protected override bool IsItemBoundedByInterval(AverageGradesItemModel item, DateTimeInterval interval)
            => true;

        protected override async Task<IntervalItemsResults<Guid, AverageGradesItemModel>> GetRemoteItems(IList<DateTimeInterval> intervals)
        {
            var response = await apiHandlerService.TryRequestAsync(ct => gradeService.ListStudentAvgGrades(ct));

            if (!response.IsSuccessful)
            {
                response.LogErrors();
                return IntervalItemsResults<Guid, AverageGradesItemModel>.Faulted;
            }

            var items = response.Result.Select(x => (AverageGradesItemModel)x);

            // Only intervals.First() receives the items, and First() throws on an empty interval
            // list; the null argument means no deleted keys are reported.
            return IntervalItemsResults<Guid, AverageGradesItemModel>.FromResult(
                new[] { IntervalItemsResult<AverageGradesItemModel>.FromItems(intervals.First(), items) },
                null);
        }

        protected override async Task<AverageGradesItemModel> GetRemoteItemByKey(Guid key)
        {
            var response = await apiHandlerService.TryRequestAsync(ct => gradeService.ListStudentAvgGrades(ct));

            if (!response.IsSuccessful)
            {
                response.LogErrors();
                return null;
            }

            var result = response.Result.FirstOrDefault(i => i.Id.Equals(key));
            // The IsDefault check catches a FirstOrDefault miss, so a key absent from the list
            // yields null instead of a cast of the default value.
            return !result.IsDefault() ? (AverageGradesItemModel)result : null;
        }
    }
}
