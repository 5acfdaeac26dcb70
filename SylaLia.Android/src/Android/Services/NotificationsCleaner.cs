/*
 * Implements notification clearing by removing all notifications shown through the OneSignal SDK.
 */
using SylaLia.V2.Services.Notifications;
using Com.OneSignal.Android;

namespace SylaLia.Android.Services
{
    public class NotificationsCleaner : INotificationsCleaner
    {
        public void ClearAll()
        {
            OneSignal.ClearOneSignalNotifications();
        }
    }
}
