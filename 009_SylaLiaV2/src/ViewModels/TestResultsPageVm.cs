using System;
using System.Reactive;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Models.Cache;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.Services.PlatformServices;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.XamForms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SylaLia.V2.ViewModels
{
    public class TestResultsPageVm : FactoryVm, ILoadingVm
    {
        private readonly ITestService testService;
        private readonly ILoadingDialog loadingDialog;
        private readonly Func<ScheduleEventData, IScheduleTimeItem> itemVmFactory;
        private readonly ICachedItemsProvider<Guid, TeacherParticipantData> teachersCache;

        /// <summary>
        /// Shows the loading dialog only around the results request. The dialog is given 1250 to
        /// Show, and Hide runs after RequestAsync returns, so its result must come back rather than
        /// throw for the dialog to close.
        /// </summary>
        private async Task<AppliedTest> GetResults(Guid resultId)
        {
            loadingDialog.Show(1250);
            var data = await RequestAsync(() => testService.GetTestResults(resultId));
            loadingDialog.Hide();
            return data;
        }

        private async Task<IScheduleTimeItem> GetSchedule(Guid scheduleId)
        {
            var data = await RequestAsync(() => testService.Get(scheduleId));
            // A default response yields a null schedule item, so callers must handle a missing
            // schedule.
            if (data.IsDefault())
            {
                return default;
            }

            var testItemVm = itemVmFactory(data);
            // Keeps any teacher name the factory already set. It is looked up in the teachers
            // cache only when the name is null and TeacherId is not default, and stays null if the
            // cache has no entry.
            testItemVm.TeacherName ??= testItemVm.TeacherId.IsDefaultStruct()
                ? default
                : (await teachersCache.GetByKeyAsync(testItemVm.TeacherId))?.GetFullName();
            return testItemVm;
        }

        [Reactive] public Guid ScheduleId { get; set; }
        [Reactive] public Guid TestResultId { get; set; }
        [Reactive] public IScheduleTimeItem Schedule { get; set; }

        [ObservableAsProperty]
        public TestResultsVm ResultsVm { get; }

        private ReactiveCommand<Guid, IScheduleTimeItem> GetScheduleCommand { get; }
        private ReactiveCommand<Guid, AppliedTest> GetResultsCommand { get; }
        /// <summary>
        /// Combines the schedule item and applied test into one results view model that feeds
        /// ResultsVm.
        /// </summary>
        private ReactiveCommand<(IScheduleTimeItem, AppliedTest), TestResultsVm> ResolveResultsCommand { get; }
        /// <summary>
        /// Takes the visual element to capture when sharing the results as a screenshot.
        /// </summary>
        public ReactiveCommand<VisualElement, Unit> ShareResultCommand { get; }

        [Reactive] public LoadingDataState LoadingDataState { get; set; }

        public ReactiveCommand<Unit, Unit> RetryCommand { get; }
    }
}
