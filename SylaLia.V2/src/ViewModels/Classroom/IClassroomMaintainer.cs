/*
 * Disposable controller of a classroom session that holds the schedule status and join time,
 * offers commands to join, retry, leave or finish, and decides on dismissing notifications.
 */
using System;
using System.Reactive;
using Campus.API.V2.RestClient.DTOs;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services.Notifications;
using ReactiveUI;

namespace SylaLia.V2.ViewModels.Classroom
{
    public interface IClassroomMaintainer : IDisposable, INotificationHandler
    {
        IScheduleStatusItem Schedule { get; }
        ReactiveCommand<Unit, Unit> FinishByUserCommand { get; }
        ReactiveCommand<Unit, Unit> LeaveClassroomCommand { get; }
        ReactiveCommand<Unit, Unit> PerformRetryCommand { get; }
        ReactiveCommand<Unit, bool> RequestJoinCommand { get; }
        DateTimeOffset JoinedAt { get; }
    }
}
