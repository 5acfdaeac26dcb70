/*
 * Supplies the current time and two streams of current-time ticks at different rates.
 */
using System;

namespace SylaLia.V2.Services.Time
{
    public interface ITimeService
    {
        IObservable<DateTimeOffset> SecondsTicksNowCnx { get; }
        DateTimeOffset Now { get; }
        IObservable<DateTimeOffset> RareTicksNowCnx { get; }
    }
}
