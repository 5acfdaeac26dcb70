/*
 * Holds the timing state of a scheduled event as reactive properties, so bindings are notified
 * whenever any value changes. Default supplies an instance whose countdowns are all zero and whose
 * flags are all false.
 */
using System;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.Models.Schedule
{
    public class ScheduleTimeExtraInfo : ReactiveObject
    {
        /// <summary>
        /// Fody weaving turns each [Reactive] auto-property into one that raises a property-change
        /// notification through ReactiveObject when it is assigned.
        /// </summary>
        [Reactive] public TimeSpan UpcomingPeriodCountdown { get; set; }

        [Reactive] public TimeSpan TimeStartOnServer { get; set; }
        [Reactive] public TimeSpan PassedPeriodFromStart { get; set; }
        [Reactive] public TimeSpan TimePeriodToEnd { get; set; }
        [Reactive] public double TimePeriodToEndProgress { get; set; }
        [Reactive] public bool IsInEventPeriod { get; set; }
        [Reactive] public bool CanJoin { get; set; }
        [Reactive] public bool HasStarted { get; set; }
        [Reactive] public bool IsEnding { get; set; }
        [Reactive] public bool HasPassed { get; set; }
        [Reactive] public bool IsLive { get; set; }

        /// <summary>
        /// The property is expression-bodied, so each access builds a fresh instance that a caller
        /// can change without affecting other callers. TimeStartOnServer and
        /// TimePeriodToEndProgress are not set here and keep their type defaults, TimeSpan.Zero and
        /// 0.
        /// </summary>
        public static ScheduleTimeExtraInfo Default => new ScheduleTimeExtraInfo
                                                        {
                                                            UpcomingPeriodCountdown = TimeSpan.Zero,
                                                            PassedPeriodFromStart = TimeSpan.Zero,
                                                            TimePeriodToEnd = TimeSpan.Zero,
                                                            IsInEventPeriod = false,
                                                            CanJoin = false,
                                                            HasStarted = false,
                                                            IsEnding = false,
                                                            HasPassed = false,
                                                            IsLive = false
                                                        };
    }
}
