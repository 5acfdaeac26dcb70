/*
 * Builds the side-menu overlay's navigation commands. Every command except Home and Settings takes
 * one shared readiness stream, derived from the synchronization status, as its can-execute gate,
 * so Tests, Schedule, Homework, Lessons and Grades stay disabled until synchronization reaches
 * Ready. On activation, the Invoked streams of all seven commands are passed to HideWith, and the
 * result is tied to that activation's disposables.
 */
using System;
using System.Linq;
using SylaLia.V2.Services;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using SylaLia.V2.Services.Permissions;
using DynamicData;
using Serilog.Core;
using Campus.Common.SharedHelpers.Extensions;
using Xamarin.Essentials;

namespace SylaLia.V2.ViewModels
{
    /// <summary>
    /// Side-menu overlay; the account-dependent entries stay disabled until synchronization reaches
    /// Ready.
    /// </summary>
    public class HomeMenuOverlayVm : BaseOverlayVm
    {
        public ReactiveCommand<Unit, Unit> NavigateToHomeCommand { get; }
        public ReactiveCommand<Unit, Unit> NavigateToTestsCommand { get; }
        public ReactiveCommand<Unit, Unit> NavigateToHomeworkCommand { get; }
        public ReactiveCommand<Unit, Unit> NavigateToLessonsCommand { get; }
        public ReactiveCommand<Unit, Unit> NavigateToGradesCommand { get; }
        public ReactiveCommand<Unit, Unit> NavigateToScheduleCommand { get; }
        public ReactiveCommand<Unit, Unit> NavigateToSettingsCommand { get; }

        /// <summary>
        /// Shows the platform version string followed by the build string in parentheses.
        /// </summary>
        public string VersionStr => $"{AppInfo.VersionString} ({AppInfo.BuildString})";

        public HomeMenuOverlayVm(
            INavigationService navigationService,
            AppStateMaintainer appStateMaintainer 
            )
        {
            // The block reads the command properties when it runs on activation, not when it is
            // registered, so it relies on the constructor having assigned them below.
            this.WhenActivated(d =>
            {
                this.HideWith(
                    NavigateToHomeCommand.Invoked(),
                    NavigateToTestsCommand.Invoked(),
                    NavigateToHomeworkCommand.Invoked(),
                    NavigateToLessonsCommand.Invoked(),
                    NavigateToGradesCommand.Invoked(),
                    NavigateToScheduleCommand.Invoked(),
                    NavigateToSettingsCommand.Invoked())
                    .DisposeWith(d);
            });

            // The cast to uint compares by enum order, so every status from Ready onward
            // counts as ready. Publish shares one upstream subscription among the five commands
            // that gate on it.
            var ready = appStateMaintainer.SynchronizationStatusObservable
                .Select(x => (uint) x >= (uint) SyncStatus.Ready)
                .DistinctUntilChanged()
                .Publish();

            // Navigate's result is awaited twice, so the command completes only after the task it
            // yields has also finished; Home takes no readiness gate.
            NavigateToHomeCommand = ReactiveCommand.CreateFromTask(async () => await await navigationService.Navigate(NavigationRequest.PopToRoot()));

            NavigateToTestsCommand = NavigationService.CreatePushCommand<IScheduleEventsList, TestsVm>(null, null, ready);

            NavigateToScheduleCommand = NavigationService.CreatePushCommand<IScheduleEventsList, ScheduleVm>(null, null, ready);

            NavigateToHomeworkCommand = NavigationService.CreatePushCommand<HomeworksVm>(ready);

            NavigateToLessonsCommand = NavigationService.CreatePushCommand<IScheduleEventsList, LessonsVm>(null, null, ready);

            NavigateToGradesCommand = NavigationService.CreatePushCommand<AverageGradesListVm>(ready);

            // Settings gets no readiness stream, so it can be used while synchronization is still
            // running.
            NavigateToSettingsCommand = NavigationService.CreatePushCommand<SettingsVm>();

            // Connect runs only after all five gated commands have subscribed, so none of them
            // misses the first readiness value; until then the published stream emits nothing.
            ready.Connect();
        }
    }
}
