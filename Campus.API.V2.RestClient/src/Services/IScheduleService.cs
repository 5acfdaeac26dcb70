using System;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.Custom;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Token;
using Refit;


namespace Campus.API.V2.RestClient.Services
{
    /// <summary>
    /// Combined schedule of lessons, tests and homeworks
    /// </summary>
    [ServicePath("/api/v2/schedule")]
    public interface IScheduleService : IRestService
    {
        /// <summary>
        /// Get schedule
        /// </summary>
        /// <param name="ct">Cancellation token</param>
        /// <param name="start">Schedule starting date in ticks</param>
        /// <param name="finish">Schedule end date in ticks</param>
        /// <returns>Schedule intervals response</returns>
        [GetWith("/getSchedule")]
        Task<DefaultResponse<ScheduleResponse>> GetSchedule([AliasAs("startLong")] DateTime start, [AliasAs("finishLong")] DateTime finish, CancellationToken ct);

        /// <summary>
        /// Get schedule by interval limit
        /// </summary>
        /// <param name="request">Limit request interval</param>
        /// <returns>Schedule intervals response</returns>
        [PostWith("/getScheduleByLimit")]
        Task<DefaultResponse<ScheduleIntervalsResponse>> GetScheduleByLimit(ScheduleIntervalBoundaryRequest request);
    }
}
