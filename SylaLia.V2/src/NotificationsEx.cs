/*
 * Helpers for push notifications: predicates that group NotifyEventType values, a reader for the
 * additional-data dictionary, and a factory for a filled-in stub OSNotification.
 */
using SylaLia.V2.Models.Notifications;
using Campus.Common.SharedHelpers.Extensions;
using Com.OneSignal.Abstractions;
using System;
using Campus.API.V2.RestClient.DTOs.Schedule;

namespace SylaLia.V2
{
    public static class NotificationsEx
    {
        /// <summary>
        /// Textual null markers a payload value may carry. GetNotificationValue treats them the
        /// same as a missing value.
        /// </summary>
        private const string NsNullString = "<null>";
        private const string DroidNullString = "null";

        /// <summary>
        /// New, Upcoming and Started count as test notifications; Missed is checked separately by
        /// IsPassedTestNotification.
        /// </summary>
        public static bool IsTestNotification(this NotifyEventType type)
            => type == NotifyEventType.New
            || type == NotifyEventType.Upcoming
            || type == NotifyEventType.Started;

        public static bool IsPassedTestNotification(this NotifyEventType type)
            => type == NotifyEventType.Missed;

        public static bool IsGradeNotification(this NotifyEventType type)
            => type == NotifyEventType.GradePublished;

        public static string GetNotificationValue(this System.Collections.Generic.Dictionary<string, object> dict, string key)
        {
            // The key is lower-cased before lookup, so "eventId" looks up "eventid". A dictionary
            // with mixed-case keys and the default comparer will not match it.
            if (dict.TryGetValue(key.ToLowerInvariant(), out var value))
            {
                var stringValue = value?.ToString();
                // A missing key, a null value, an empty string and either null marker all come
                // back as string.Empty, so callers cannot tell them apart.
                return stringValue.IsNullOrEmpty() || stringValue == NsNullString || stringValue == DroidNullString ? string.Empty : stringValue;
            }

            return string.Empty;
        }

        public static OSNotification Stub(
            string id = null,
            NotifyEventType notifyEventType = NotifyEventType.New,
            ScheduleEventType scheduleEventType = ScheduleEventType.Unknown,
            int scheduleSubType = 1)
        {
            // Each stub gets fresh GUIDs. eventId and appliedEventId share one, and eventName and
            // body both repeat id. Values keep their own types, such as enums, Guid and DateTime,
            // while groupId holds its GUID as a string.
            id = id ?? Guid.NewGuid().ToString();
            var eventGuid = Guid.NewGuid();
            return new OSNotification
            {
                payload = new OSNotificationPayload
                {
                    additionalData = new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "messageId", id },
                        { "notifyEventType", notifyEventType },
                        { "scheduleType", scheduleEventType },
                        { "scheduleSubType", scheduleSubType },
                        { "eventId", eventGuid },
                        { "appliedEventId", eventGuid },
                        { "subjectId", Guid.NewGuid() },
                        { "groupId", Guid.NewGuid().ToString() },
                        { "eventName", id.ToString() },
                        { "eventTime", DateTime.UtcNow },
                        { "body", id.ToString() },
                        { "message", string.Empty },
                    }
                }
            };
        }
    }
}
