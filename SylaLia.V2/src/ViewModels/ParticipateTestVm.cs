/*
 * Runs a regular test, using the participation logic shared through the base class. Whether the
 * previous and next buttons are enabled depends on the leave and retry commands of the classroom.
 * When the test ends, it replaces its own page with a results page and passes that page the
 * schedule item and the result id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.Services;
using SylaLia.Plugin.AudioManager;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Test;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ClassroomTrackerClient;
using SylaLia.V2.ViewModels.Classroom;
using SylaLia.V2.ViewModels.Questions;
using SylaLia.V2.ViewModels.Questions.Answers;
using Serilog;
using Campus.API.V2.RestClient.DTOs.Schedule;

namespace SylaLia.V2.ViewModels
{
    public class ParticipateTestVm : ParticipateTestVmBase<TestItemVm>
    {
        public ParticipateTestVm(
            TestItemVm item,
            IClassroomMaintainer classroomMaintainer,
            Func<int, TestQuestion, ICacheItemInfo, IParticipatingQuestionItem> questionItemVmFactory,
            ParticipateTestCacheSync cacheSync,
            ITestService testService,
            IClassroomTrackerClient classroomTrackerClient,
            IAudioManager audioManager) : base(item, classroomMaintainer, questionItemVmFactory, cacheSync, testService, classroomTrackerClient, audioManager) { }

        /// <summary>
        /// Moving back is disabled while leaving the classroom can execute. Moving forward is
        /// disabled, in the same way, while a retry can execute.
        /// </summary>
        public override IObservable<bool> PreviousQuestionCommandCanExecute
            => Classroom.LeaveClassroomCommand.CanExecute.Select((bool a) => !a);

        public override IObservable<bool> NextQuestionCommandCanExecute
            => Classroom.PerformRetryCommand.CanExecute.Select((bool a) => !a);

        /// <summary>
        /// The first await completes the push and yields an awaitable; awaiting that awaitable
        /// later gives the results view model, after the current page has been removed.
        /// </summary>
        public override async Task PerformFinalNavigation(Guid resultId)
        {
            // Navigate to next page and get view model
            var resultsNavRequest = await NavigationService.Navigate<TestResultsPageVm>(NavigationRequest<TestResultsPageVm>.Push());
            // Remove current page
            await NavigationService.Navigate<ParticipateTestVm>(NavigationRequest<ParticipateTestVm>.Remove());
            // Set results
            var resultsVm = await resultsNavRequest;
            // The properties are set only after both navigation steps, so the results page gets
            // its data once it is already on the stack.
            resultsVm.Schedule = Item;
            resultsVm.TestResultId = resultId;
        }

        /// <summary>
        /// The factory hands back this instance, so the pushed page keeps the state this view model
        /// already holds.
        /// </summary>
        public override async Task NavigateToEvent()
        {
            await NavigationService.Navigate<ParticipateTestVm>(
                NavigationRequest<ParticipateTestVm>.Push(() => Task.FromResult(this)));
        }
    }
}
