/*
 * Finds the date at which a window starting from a given date holds a requested number of schedule
 * events. GetBoundary builds a filtered boundary request, passes the limit and direction to the
 * schedule service, and turns the returned events into a boundary date aligned to a day. On
 * failure the service's Error and Ok are passed through, and when the data reports IsAllEmpty,
 * fromDate is returned.
 */
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;
using static Campus.API.V2.RestClient.ScheduleTypeEx;


namespace Campus.API.V2.RestClient
{
    public static class ScheduleServiceEx
    {
        public static async Task<DefaultResponse<DateTimeOffset>> GetBoundary(this IScheduleService scheduleService,
                                                                               DateTimeOffset fromDate,
                                                                               int limit, bool forward,
                                                                               CommonScheduleType scheduleType,
                                                                               Guid[] subjects = null,
                                                                               Guid[] teachers = null)
        {
            var request = CreateBoundaryRequest(scheduleType, subjects, teachers);
            request.Date = fromDate.ToUnixTimeMilliseconds();
            request.Limit = limit;
            request.Forward = forward;
            DefaultResponse<ScheduleIntervalsResponse> scheduleResponse = await scheduleService.GetScheduleByLimit(request);
            // An Ok of false or null counts as failure; the success response built below sets only
            // Data.
            if (scheduleResponse.Ok != true || scheduleResponse.Data.IsDefault())
            {
                return new DefaultResponse<DateTimeOffset>() { Error = scheduleResponse.Error, Ok = scheduleResponse.Ok };
            }

            var dateTime = scheduleResponse.Data.IsAllEmpty
                            ? fromDate
                            : scheduleResponse.Data.BoundaryDate(scheduleType.ToEventType(), fromDate, limit, forward);

            var lookupResult = new DefaultResponse<DateTimeOffset>() { Data = dateTime };
            return lookupResult;
        }


        private static DateTimeOffset BoundaryDate(this ScheduleIntervalsResponse response,
                                                   CommonScheduleEventType eventType,
                                                   DateTimeOffset fromDate,
                                                   int limit, bool forward)
        {
            // Going forward, this takes the limit-th earliest start. Going backward, it orders by
            // end time descending and takes the start of the limit-th latest event. With fewer
            // events than limit, it uses the last one.
            var dateTime = forward
                            ? response.AsSingleArray(eventType).OrderBy(x => x.StartTime).Take(limit).Last().StartTime
                            : response.AsSingleArray(eventType).OrderByDescending(x => x.EndTime).Take(limit).Last().StartTime;

            if (dateTime.IsDefaultStruct())
            {
                return fromDate;
            }

            // The time is cut to midnight of its local calendar day, and going forward adds one
            // day so the whole last day falls inside the window. Example: forward with limit 2,
            // starts Mon 09:00 and Wed 15:00 give Wed 00:00, then Thu 00:00.
            dateTime = dateTime.LocalDateTime.Date;
            if (forward)
            {
                dateTime = dateTime.AddDays(1);
            }

            return dateTime;
        }

        private static ScheduleIntervalBoundaryRequest CreateBoundaryRequest(CommonScheduleType type, Guid[] subjects, Guid[] teachers)
        {
            var result = new ScheduleIntervalBoundaryRequest();

            // Undefined, or a type whose event types yield no values, gets Lesson, Test and
            // Homework added before the filters are built.
            if (ScheduleTypeEx.ToEventType(type).Values().Length == 0 || type == CommonScheduleType.Undefined)
            {
                type |= CommonScheduleType.Lesson
                     | CommonScheduleType.Test
                     | CommonScheduleType.Homework;
            }

            var eventType = type.ToEventType();

            if (eventType.HasFlag(CommonScheduleEventType.Homework))
            {
                // Each selected category gets a filter that lists its subtypes as integers.
                result.HomeworkFilter = new SubtypeFilter() { SubTypes = type.ToHomeworkTypes().Select(x => (int)x).ToArray() };
            }

            if (eventType.HasFlag(CommonScheduleEventType.Lesson))
            {
                result.LessonFilter = new SubtypeFilter() { SubTypes = type.ToLessonTypes().Select(x => (int)x).ToArray() };
            }

            if (eventType.HasFlag(CommonScheduleEventType.Test))
            {
                result.TestFilter = new SubtypeFilter() { SubTypes = type.ToTestTypes().Select(x => (int)x).ToArray() };
            }

            // Empty arrays are sent as null, so a missing filter and an empty filter are treated
            // the same.
            result.Subjects = subjects.IsNullOrEmpty() ? null : subjects;
            result.Teachers = teachers.IsNullOrEmpty() ? null : teachers;

            return result;
        }
    }
}
