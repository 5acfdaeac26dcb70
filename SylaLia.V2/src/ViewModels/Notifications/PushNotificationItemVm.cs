/*
 * Wraps one push notification's data in display-ready properties, which ValidateWith copies at
 * construction.
 */
using System;
using SylaLia.V2.Models.Notifications;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels.Notifications
{
    public class PushNotificationItemVm : ReactiveObject, IVmFor<PushNotificationData>
    {
        public PushNotificationItemVm(PushNotificationData data)
        {
            ValidateWith(data);
        }

        #region Model

        public PushNotificationData Data { get; private set; }

        public Guid Id { get; private set; }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public NotifyEventType EventType { get; private set; }

        public DateTime ReceiveTime { get; private set; }

        public string ScheduleTypeText { get; private set; }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Overwrites every property from data; these are plain auto-properties, so calling it
        /// again updates the values without raising change notifications.
        /// </summary>
        public void ValidateWith(PushNotificationData data)
        {
            Data = data;

            Id = data.Id;
            Title = data.EventName;
            // Falls back to OptionalMessage when Body is null or empty, e.g. Body "" with
            // OptionalMessage "Hi" gives "Hi".
            Message = !string.IsNullOrEmpty(data.Body) ? data.Body : data.OptionalMessage;
            EventType = data.EventType;
            ScheduleTypeText = data.ScheduleSubTypeStr;
            // Converted to local time for display.
            ReceiveTime = data.ReceiveTimestamp.LocalDateTime;
        }
    }

    #endregion
}
