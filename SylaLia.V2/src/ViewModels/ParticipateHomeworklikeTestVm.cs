/*
 * Runs a homework-like test: it reuses the shared participation logic from the base class and
 * changes only how question navigation is enabled and where the user goes afterwards. Both the
 * previous and next buttons are tied to the classroom's user-finish command. When the test ends,
 * the page is popped from the stack and no results page is shown.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using SylaLia.Plugin.AudioManager;
using SylaLia.V2.Models;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ClassroomTrackerClient;
using SylaLia.V2.ViewModels.Classroom;
using SylaLia.V2.ViewModels.Questions;
using Serilog;

namespace SylaLia.V2.ViewModels
{
    public class ParticipateHomeworklikeTestVm : ParticipateTestVmBase<TestItemVm>
    {
        public ParticipateHomeworklikeTestVm(
            TestItemVm item,
            IClassroomMaintainer classroomMaintainer,
            Func<int, TestQuestion, ICacheItemInfo, IParticipatingQuestionItem> questionItemVmFactory,
            ParticipateTestCacheSync cacheSync,
            ITestService testService,
            IClassroomTrackerClient classroomTrackerClient,
            IAudioManager audioManager) : base(item, classroomMaintainer, questionItemVmFactory, cacheSync, testService, classroomTrackerClient, audioManager) { }

        /// <summary>
        /// Inverts the finish command's CanExecute, so moving back is disabled whenever finishing
        /// is allowed and enabled whenever finishing is not. The next-question rule below uses the
        /// same signal.
        /// </summary>
        public override IObservable<bool> PreviousQuestionCommandCanExecute
            => Classroom.FinishByUserCommand.CanExecute.Select((bool a) => !a);

        public override IObservable<bool> NextQuestionCommandCanExecute
            => Classroom.FinishByUserCommand.CanExecute.Select((bool a) => !a);

        

        /// <summary>
        /// The push factory returns this existing instance, so the pushed page is bound to this
        /// view model instead of a newly built one.
        /// </summary>
        public override async Task NavigateToEvent()
        {
            await NavigationService.Navigate<ParticipateHomeworklikeTestVm>(
                NavigationRequest<ParticipateHomeworklikeTestVm>.Push(() => Task.FromResult(this)));
        }

        /// <summary>
        /// resultId is not used here; the method pops back to the previous page, whereas
        /// ParticipateTestVm opens a results page.
        /// </summary>
        public override async Task PerformFinalNavigation(Guid resultId)
        {
            await NavigationService.Navigate(NavigationRequest.Pop());
        }
    }
}
