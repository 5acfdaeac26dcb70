/*
 * Immutable tracker message holding a test id, an event type and optional metadata; MethodName
 * gives the method name for this message.
 */
using System;

namespace SylaLia.V2.Models.Classroom
{
    public class TrackerRequest
    {
        public const string MethodName = "StudentAppMessage";

        public TrackerRequest(Guid testId, TrackerEventType eventType, string metadata = null)
        {
            TestId = testId;
            Metadata = metadata;
            EventType = eventType;
        }

        public Guid TestId { get; }
        public string Metadata { get; }
        public TrackerEventType EventType { get; }
    }
}
