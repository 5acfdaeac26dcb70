/*
 * Models one received push notification and builds it from a OneSignal OSNotification through an
 * explicit cast. The cast reads the payload's additional data with lower-cased keys and parses
 * ids, enum types, the event time and a localized subtype name. It yields null when the
 * notification is empty or a parse throws. Instances are compared and hashed by Id alone.
 */
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers;
using Campus.Common.SharedHelpers.Extensions;
using Com.OneSignal.Abstractions;
using SylaLia.V2.Common;
using Serilog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SylaLia.V2.Models.Notifications
{
    public class PushNotificationData : IIntentInfo, IItemModel<Guid>
    {
        public string OptionalMessage { get; set; } = string.Empty;

        /// <summary>
        /// ReceiveTimestamp is set here, so it records in UTC when this object was created.
        /// </summary>
        public PushNotificationData(Guid id, NotifyEventType eventType)
        {
            Id = id;
            EventType = eventType;
            ReceiveTimestamp = DateTimeOffset.UtcNow;
        }

        /// <summary>
        /// NotificationId
        /// </summary>
        public Guid Id { get; }

        public NotifyEventType EventType { get; }
        public ScheduleEventType ScheduleEventType { get; set; }

        public string ScheduleSubTypeStr { get; set; }

        public Guid EventId { get; set; }

        public Guid AppliedEventId { get; set; }

        public Guid SubjectId { get; set; }

        public string GroupId { get; set; }

        public string EventName { get; set; }

        public DateTime EventTime { get; set; }

        public string Body { get; set; }

        // Kept through the local store (a JSON copy), so a stored notification keeps its receive time.
        [System.Text.Json.Serialization.JsonInclude]
        public DateTimeOffset ReceiveTimestamp { get; private set; }

        public static explicit operator PushNotificationData(OSNotification notification)
        {
            // A notification or payload that IsDefault reports as default gives null at once.
            if (notification.IsDefault() || notification.payload.IsDefault())
                return null;

            var data = notification.payload?.additionalData;
            // Missing or empty additional data also gives null.
            if (data == null || !data.Any())
                return null;

            // Rebuilds the data with lower-cased keys, dropping blank keys and keeping the first
            // of keys that differ only by case; "EventId" followed by "eventid" leaves one
            // "eventid" entry holding the first value.
            data = data.Aggregate(new Dictionary<string, object>(), (accumulator, _) =>
            {
                string key = _.Key?.ToLowerInvariant();
                if (!string.IsNullOrWhiteSpace(key) && !accumulator.ContainsKey(key))
                {
                    accumulator.Add(key, _.Value);
                }

                return accumulator;
            });
            
            try
            {
                string messageId = data.GetNotificationValue("messageId");

                // TryParse sets its out variable to Guid.Empty on failure, so a missing or
                // malformed id becomes Guid.Empty.
                _ = Guid.TryParse(data.GetNotificationValue("eventId"), out var eventId) ? eventId : default;
                _ = Guid.TryParse(data.GetNotificationValue("appliedEventId"), out var appliedEventId) ? appliedEventId : default;

                string eventTypeRawValue = data.GetNotificationValue("notifyEventType");
                // Enum.Parse throws on a missing or unknown name, so the notify and schedule types
                // are required; the exception is caught below and the cast returns null.
                var eventType = Enum.Parse<NotifyEventType>(eventTypeRawValue);

                string eventTypeStr = data.GetNotificationValue("scheduleType");
                var scheduleEventType = Enum.Parse<ScheduleEventType>(eventTypeStr);

                string eventName = data.GetNotificationValue("eventName");

                string body = notification.payload?.body ?? string.Empty;

                string message = data.GetNotificationValue("message");

                // AssumeUniversal treats a time without an offset as UTC and returns it in local
                // time; a value that does not parse throws, and the cast returns null.
                var eventTime = DateTime.Parse(data.GetNotificationValue("eventTime"), null, DateTimeStyles.AssumeUniversal);
                // A numeric subtype is cast to the enum that matches the schedule type and then
                // localized, so Test with "2" gives the localized name of TestType 2. A
                // non-numeric value, or any other schedule type, gives an empty string.
                string scheduleSubTypeStr = int.TryParse(data.GetNotificationValue("scheduleSubType"), out int result)
                    ? scheduleEventType switch
                    {
                        ScheduleEventType.Test => ((TestType) result).Localized(),
                        ScheduleEventType.Homework => ((HomeworkType) result).Localized(),
                        ScheduleEventType.Lesson => ((LessonType) result).Localized(),
                        _ => string.Empty
                    }
                    : string.Empty;

                _ = Guid.TryParse(data.GetNotificationValue("subjectId"), out var subjectId) ? subjectId : default;

                string groupId = data.GetNotificationValue("groupId");

                // The id is messageId if it parses to a non-empty Guid, otherwise the payload's
                // notificationID under the same test, otherwise a new Guid.
                return new PushNotificationData(
                                   Guid.TryParse(messageId, out var id) && !id.IsDefaultStruct() ? id
                                     : Guid.TryParse(notification.payload?.notificationID, out id) && !id.IsDefaultStruct() ? id
                                     : Guid.NewGuid(),
                                   eventType)
                {
                    ScheduleEventType = scheduleEventType,
                    ScheduleSubTypeStr = scheduleSubTypeStr,
                    EventId = eventId,
                    AppliedEventId = appliedEventId,
                    SubjectId = subjectId,
                    GroupId = groupId,
                    EventName = eventName,
                    EventTime = eventTime,
                    Body = body,
                    OptionalMessage = message
                };
            }
            catch (Exception ex)
            {
                // Any failure is logged and control falls through to return null, so callers get
                // null rather than an exception.
                Log.Logger.Error(ex);
            }

            return null;
        }

        /// <summary>
        /// Key is the IItemModel identity and equals Id, so the hash code matches the Id-based
        /// equality.
        /// </summary>
        public Guid Key => Id;

        public override bool Equals(object obj)
        {
            // Null and objects of other types are unequal; the same instance is equal without
            // comparing ids.
            if (obj == null) { return false; }
            if (ReferenceEquals(this, obj)) { return true; }
            if (!(obj is PushNotificationData castedObject)) { return false; }
            return Equals(castedObject);
        }

        /// <summary>
        /// Equality and the hash code both use only Id.
        /// </summary>
        private bool Equals(PushNotificationData other)
        {
            return this.Id.Equals(other.Id);
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }

        /// <summary>
        /// Builds a sample with fresh ids: EventId and AppliedEventId share one event id, the
        /// notification id serves as name and body, the event time is the current UTC time, and
        /// OptionalMessage is left empty.
        /// </summary>
        public static PushNotificationData Stub(NotifyEventType notifyEventType = NotifyEventType.New, 
                                                ScheduleEventType scheduleEventType = ScheduleEventType.Test, 
                                                string scheduleSubTypeStr = "Online")
        {
            var notificationId = Guid.NewGuid();
            var eventId = Guid.NewGuid();

            return new PushNotificationData(notificationId, notifyEventType)
            {
                EventId = eventId,
                AppliedEventId = eventId,
                SubjectId = Guid.NewGuid(),
                GroupId = Guid.NewGuid().ToString(),
                ScheduleEventType = scheduleEventType,
                ScheduleSubTypeStr = scheduleSubTypeStr,
                EventName = notificationId.ToString(),
                EventTime = DateTime.UtcNow,
                Body = notificationId.ToString()
            };
        }
    }
}
