/*
 * Gives push notifications their own interval-view type: the constructor passes a starting
 * interval and the full notification source straight to the shared interval base, and the
 * interface lets that view be requested apart from other interval sources.
 */
using System;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Notifications;
using SylaLia.V2.Services;
using SylaLia.V2.ViewModels.Notifications;

namespace SylaLia.V2.ItemsSources
{
    public interface IPushNotificationsIntervalSource : IIntervalSource<Guid, PushNotificationData, PushNotificationItemVm>
    {
    }

    /// <summary>
    /// Interval view over push notifications, filtered by when each one was received.
    /// </summary>
    public class PushNotificationsIntervalSource : IntervalSource<Guid, PushNotificationData, PushNotificationItemVm>, IPushNotificationsIntervalSource
    {
        public PushNotificationsIntervalSource(DateTimeInterval initialInterval, IItemsSource<Guid, PushNotificationData, PushNotificationItemVm> fullSource): base(initialInterval, fullSource) { }
    }
}
