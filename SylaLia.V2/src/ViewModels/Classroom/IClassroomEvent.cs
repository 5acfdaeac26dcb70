/*
 * A classroom event view model: navigating to the event, submitting results with an optional
 * error-code handler, and a final navigation that uses the returned result id.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Models.Schedule;

namespace SylaLia.V2.ViewModels.Classroom
{
    public interface IClassroomEvent : IBaseVm
    {
        Task NavigateToEvent();
        Task<Guid> PerformSubmitResults(SubmitResultParameter parameter, Func<ErrorCodes, Task> errorHandler = null);

        Task PerformFinalNavigation(Guid resultId); //Navigate to results or another final page
    }

    /// <summary>
    /// Covariant in TSchedule, so an event with a specific schedule type can be used where a
    /// broader one is expected.
    /// </summary>
    public interface IClassroomEvent<out TSchedule> : IClassroomEvent where TSchedule : IScheduleItem
    {
        bool IsPendingUserUpload { get;  }
        Task PerformCleanup();
        TSchedule Item { get; }
    }
}
