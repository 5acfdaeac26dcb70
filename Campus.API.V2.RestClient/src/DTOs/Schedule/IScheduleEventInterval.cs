using System;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    /// <summary>
    /// Time interval for diffrrent schedule event types: Lesson, Test, Homework
    /// </summary>
    public interface IScheduleEventInterval
    {

        /// <summary>
        /// Start (Planed) time  (UTC/DateTimeOffset)
        /// </summary>
        DateTimeOffset ScheduledAt { get; }

        /// <summary>
        /// Schedule End time  (UTC/DateTimeOffset)
        /// </summary>
        DateTimeOffset EndTime { get; }

        /// <summary>
        /// Duration in minutes
        /// </summary>
        TimeSpan? Duration { get; }

        /// <summary>
        /// Period value in minutes during which user participates.
        /// </summary>
        TimeSpan? ParticipateInterval { get; }
    }
}
