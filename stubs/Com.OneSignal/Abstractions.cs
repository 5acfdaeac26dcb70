// Stand-in for Com.OneSignal.Abstractions: the notification types that the push service hands the app.
using System.Collections.Generic;

namespace Com.OneSignal.Abstractions
{
    public class OSNotificationPayload
    {
        public string notificationID;
        public string title;
        public string body;
        public Dictionary<string, object> additionalData;
    }

    public class OSNotification
    {
        public OSNotificationPayload payload;
        public bool isAppInFocus;
        public bool shown;
    }

    public class OSNotificationOpenedResult
    {
        /// <summary>
        /// The public OneSignal class also carries the action the user took; this stub carries only
        /// the notification.
        /// </summary>
        public OSNotification notification;
    }

    public enum OSInFocusDisplayOption
    {
        None = 0,
        InAppAlert = 1,
        Notification = 2,
    }
}
