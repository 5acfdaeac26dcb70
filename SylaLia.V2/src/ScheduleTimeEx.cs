/*
 * Sorts ScheduleTimeState values into overlapping time windows by comparing their enum order,
 * picks a polling period for a state, matches states against FilterTimeState flags, and finds the
 * start of the week. Each range check is half-open with an inclusive lower bound, so reordering or
 * inserting enum members changes which windows a state falls in.
 */
using Campus.Common.SharedHelpers.Extensions;

using SylaLia.V2.Models;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.ViewModels;

using System;
using System.Globalization;

namespace SylaLia.V2
{
	public static class ScheduleTimeEx
	{
		/// <summary>
		/// An item counts as invalid when any one of its four time values is a default struct.
		/// </summary>
		public static bool IsInvalid(this ISchedulePeriodItem periodItem)
		{
			return
				periodItem.StartTime.IsDefaultStruct() ||
				periodItem.EndTime.IsDefaultStruct() ||
				periodItem.Duration.IsDefaultStruct() ||
				periodItem.ParticipateInterval.IsDefaultStruct();
		}

		/// <summary>
		/// Checks run in the order Idle, Rare, Seconds. The Rare window sits on both sides of the
		/// Seconds window, before Upcoming and from HasPassed onward. A state that matches none of
		/// the three falls back to Idle.
		/// </summary>
		public static SchedulePollingPeriod ToPeriod(this ScheduleTimeState state)
		{
			if (state.IsIdle()) return SchedulePollingPeriod.Idle;
			if (state.IsInRarePeriod()) return SchedulePollingPeriod.Rare;
			if (state.IsInSecondsPeriod()) return SchedulePollingPeriod.Seconds;
			return SchedulePollingPeriod.Idle;
		}

		/// <summary>
		/// Relies on enum ordering: everything before UpcomingToday or from WasYesterday onward is
		/// idle.
		/// </summary>
		public static bool IsIdle(this ScheduleTimeState state) => state < ScheduleTimeState.UpcomingToday || state >= ScheduleTimeState.WasYesterday;

		public static bool IsInRarePeriod(this ScheduleTimeState state)
		{
			return
				state >= ScheduleTimeState.UpcomingToday && state < ScheduleTimeState.Upcoming ||
				state >= ScheduleTimeState.HasPassed && state < ScheduleTimeState.WasYesterday;
		}

		public static bool IsInSecondsPeriod(this ScheduleTimeState state)
		{
			return
				state >= ScheduleTimeState.Upcoming && state < ScheduleTimeState.HasPassed;
		}

		public static bool IsInFuturePeriod(this ScheduleTimeState state)
		{
			return
				state >= ScheduleTimeState.InFuture && state < ScheduleTimeState.UpcomingToday;
		}

		public static bool IsInUpcomingTodayPeriod(this ScheduleTimeState state)
		{
			return
				state >= ScheduleTimeState.UpcomingToday && state < ScheduleTimeState.CanJoin;
		}

		public static bool IsInFutureOrLivePeriod(this ScheduleTimeState state) => IsInFuturePeriod(state) || IsInUpcomingTodayOrLivePeriod(state);

		public static bool IsInUpcomingTodayOrLivePeriod(this ScheduleTimeState state) => IsInUpcomingTodayPeriod(state) || IsInLivePeriod(state);

		public static bool IsInEventPeriod(this ScheduleTimeState state)
		{
			return
				state >= ScheduleTimeState.Upcoming && state < ScheduleTimeState.HasPassed;
		}

		public static bool IsInLivePeriod(this ScheduleTimeState state)
		{
			return
				state >= ScheduleTimeState.CanJoin && state < ScheduleTimeState.HasPassed;
		}

		/// <summary>
		/// Narrower than IsInLivePeriod: it stops at IsEnding instead of HasPassed.
		/// </summary>
		public static bool IsInCanJoinPeriod(this ScheduleTimeState state)
		{
			return
				state >= ScheduleTimeState.CanJoin && state < ScheduleTimeState.IsEnding;
		}

		public static bool IsInOngoingPeriod(this ScheduleTimeState state)
		{
			return
				state >= ScheduleTimeState.Started && state < ScheduleTimeState.HasPassed;
		}

		/// <summary>
		/// Flags combine by OR, so a filter of Live and Past matches a state when either range
		/// holds; None matches every state.
		/// </summary>
		public static bool IsScopedIn(this ScheduleTimeState state, FilterTimeState filterState)
		{
			if (filterState == FilterTimeState.None) return true;
			if (filterState.HasFlag(FilterTimeState.Live) && state.IsInLivePeriod()) return true;
			// Upcoming includes all states up to and including Upcoming, so future
			// days count too.
			if (filterState.HasFlag(FilterTimeState.Upcoming) && state <= ScheduleTimeState.Upcoming) return true;
			// Past starts at HasPassed, so it overlaps nothing in the live range.
			if (filterState.HasFlag(FilterTimeState.Past) && state >= ScheduleTimeState.HasPassed) return true;
			return false;
		}

		public static DateTimeOffset StartOfWeek(this DateTimeOffset dt)
		{
			var firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            // Counts the days back to the culture's first day of the week, wrapping with +7 and
            // modulo 7. With Monday first, a Wednesday gives (7+2)%7 = 2 and a Sunday gives
            // (7-1)%7 = 6, so both land on the preceding Monday at midnight.
            var fixedDt = (7 + (dt.Date.DayOfWeek - firstDayOfWeek)) % 7;
            return dt.AddDays(-1 * fixedDt).Date;
        }
	}
}
