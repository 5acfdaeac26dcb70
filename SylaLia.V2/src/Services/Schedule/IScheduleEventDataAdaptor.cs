/*
 * Fetches schedule event data for a schedule id, given the event's type.
 */
using System;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs.Schedule;

namespace SylaLia.V2.Services.Schedule
{
    public interface IScheduleEventDataAdaptor
    {
        Task<ScheduleEventData> Get(ScheduleEventType type, Guid scheduleId);
    }
}
