/*
 * Tracker responses share an abstract base with a protected constructor, so only the subclasses
 * can be created. Each subclass holds a MethodName constant and settable properties for its
 * fields. ToString writes the class and method name, then the fields on a new line.
 */
using Campus.API.V2.RestClient.DTOs;
using System;
using static System.Environment;

namespace SylaLia.V2.Models.Classroom
{
    public abstract class TrackerResponse
    {
        protected TrackerResponse() { }
    }

    public class TrackerPongResponse : TrackerResponse
    {
        public const string MethodName = "Pong";

        public override string ToString() => $"{nameof(TrackerPongResponse)} - MethodName: {MethodName}";
    }

    public class TrackerJoinInfoResponse : TrackerResponse
    {
        public const string MethodName = "StudentJoinResponse";

        public JoinInfoType EventType { get; set; }

        /// <summary>
        /// A null value prints as blank in ToString.
        /// </summary>
        public TimeSpan? JoinAvailableIn { get; set; }

        public override string ToString() => 
            $"{nameof(TrackerJoinInfoResponse)} - MethodName: {MethodName}{NewLine}" +
            $"{nameof(JoinInfoType)}: {EventType} - {nameof(JoinAvailableIn)}: {JoinAvailableIn}";
    }

    public class TrackerWarningResponse : TrackerResponse
    {
        public const string MethodName = "StudentWarningResponse";

        public Guid TestId { get; set; }

        public string Message { get; set; }

        public override string ToString() => 
            $"{nameof(TrackerWarningResponse)} - MethodName: {MethodName}{NewLine}" +
            $"{nameof(TestId)}: {TestId} - {nameof(Message)}: {Message}";
    }

    public class TrackerErrorResponse : TrackerResponse
    {
        public const string MethodName = "Error";

        public ErrorInfo Error { get; set; }

        /// <summary>
        /// This line uses the method name, "Error", as the label for the Error value.
        /// </summary>
        public override string ToString() => 
            $"{nameof(TrackerErrorResponse)} - MethodName: {MethodName}{NewLine}" +
            $"{MethodName}: {Error}";
    }
}
