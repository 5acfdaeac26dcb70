/*
 * Lets a component decide whether an incoming push notification should be dismissed.
 */
using SylaLia.V2.Models.Notifications;

namespace SylaLia.V2.Services.Notifications
{
    public interface INotificationHandler
    {
        bool ShouldDismissNotification(PushNotificationData notification);
    }
}
