/*
 * Named time window with start and end values set directly rather than derived.
 */
using System;

namespace Campus.API.V2.RestClient.DTOs.Schedule
{
    public class ScheduleIntervalInfo : BaseModel
    {
        public DateTimeOffset StartTime
        {
            get;
            set;
        }
        public DateTimeOffset EndTime
        {
            get;
            set;
        }
    }
}
