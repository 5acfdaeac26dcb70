/*
 * Exposes push notifications through the interval cache with no remote source. Remote fetches
 * return an empty result, and lookup by key throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Helpers.PeriodicContainer;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Notifications;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ItemsCache;

namespace SylaLia.V2.Repositories
{
    public class PushNotificationRepository
        : ItemsCachedRepository<Guid, PushNotificationData>
        , IUserResource
    {
        /// <summary>
        /// TimeSpan.Zero is passed where the other repositories pass 10 or 20 seconds.
        /// </summary>
        public PushNotificationRepository(ITemporalDbCache<Guid, PushNotificationData> dbCache, IPeriodicContainer periodicContainer)
            : base(dbCache, periodicContainer, false, TimeSpan.Zero)
        {
        }

        /// <summary>
        /// A notification falls in an interval when IsBetween accepts its EventTime against the
        /// interval's begin and end.
        /// </summary>
        protected override bool IsItemBoundedByInterval(PushNotificationData item, DateTimeInterval interval)
            => item.EventTime.IsBetween(interval.BeginTime, interval.EndTime);

        protected override Task<IntervalItemsResults<Guid, PushNotificationData>> GetRemoteItems(IList<DateTimeInterval> intervals)
        {
            return Task.FromResult(IntervalItemsResults<Guid, PushNotificationData>.FromEmpty());
        }

        protected override Task<PushNotificationData> GetRemoteItemByKey(Guid key)
        {
            throw new NotSupportedException();
        }
    }
}
