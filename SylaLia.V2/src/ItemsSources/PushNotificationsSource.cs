/*
 * Items source for push notifications. It maps stored PushNotificationData to
 * PushNotificationItemVm through the given transform and supplies the rule for which items fall in
 * an interval.
 */
using SylaLia.V2.Models;
using SylaLia.V2.Models.Notifications;
using SylaLia.V2.Services;
using SylaLia.V2.ViewModels.Notifications;
using Campus.Common.SharedHelpers.Extensions;
using System;

namespace SylaLia.V2.ItemsSources
{
    public interface IPushNotificationsSource : IItemsSource<Guid, PushNotificationData, PushNotificationItemVm>
    {
    }

    public class PushNotificationsSource : ItemsSource<Guid, PushNotificationData, PushNotificationItemVm>, IPushNotificationsSource
    {
        public PushNotificationsSource(IItemsRepository<Guid, PushNotificationData> repository, Func<PushNotificationData, PushNotificationItemVm> transformFunc) 
            : base(repository, transformFunc)
        {}

        protected override bool IsItemInInterval(PushNotificationItemVm item, DateTimeInterval interval)
        {
            // Only ReceiveTime is checked; the item's other times play no part in the match.
            return item.ReceiveTime.IsBetween(interval.BeginTime, interval.EndTime);
        }
    }
}
