/*
 * Submits online test results that were saved locally but not yet uploaded. For each cached online
 * test, the code either reopens the test while it can still be rejoined, or submits it through the
 * API handler and drops it from the cache depending on the response. Afterwards a single alert
 * reports when any tests left the cache through submission.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.ItemsSources;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Models.Test;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.V2.ViewModels;

namespace SylaLia.V2.Services.ExpiredUploader
{
    public class ExpiredUploader : IExpiredUploader
    {
        private readonly IDbCache<Guid, ParticipateTestPlain> testCache;
        private readonly IItemsSource<Guid, ScheduleEventData, IScheduleTimeItem> scheduleSource;
        private readonly ITestService testService;
        private readonly IDialogService dialogService;
        private readonly IApiHandlerService apiHandler;

        /// <summary>
        /// Set after the first rejoinable test is opened and never cleared, so for the life of this
        /// instance no later test's details are opened; such tests are still skipped rather than
        /// submitted.
        /// </summary>
        private bool testIsOpen;

        private Serilog.ILogger Logger { get; }

        public ExpiredUploader(IDbCache<Guid, ParticipateTestPlain> testCache,
            IUserScheduleSource scheduleSource,
            ITestService testService,
            IApiHandlerService apiHandler,
            IDialogService dialogService)
        {
            Logger = LoggerEx.Logger<ExpiredUploader>(this);

            this.testCache = testCache;
            this.scheduleSource = scheduleSource;
            this.testService = testService;
            this.apiHandler = apiHandler;
            this.dialogService = dialogService;
        }

        /// <summary>
        /// Any failure inside is logged and swallowed, so the returned task does not fault.
        /// </summary>
        public Task CheckAndLoad()
        {
            return SubmitTestProcessing();
        }

        private async Task SubmitTestProcessing()
        {
            try
            {
                // Only online tests are handled; other cached items stay in the cache
                // untouched.
                var testItems = (await testCache.GetAllAsync()).VerifyAndCollectToArray(t => t.TestType == TestType.Online);

                if (testItems.IsNullOrEmpty())
                    return;

                var count = 0;
                foreach (var item in testItems)
                {
                    ResponseInfo<SubmitTestResponse> response;
                    // A test is rejoinable when it has no completion time and its rejoin deadline
                    // is more than 30 seconds away. Example: at 12:00:00, a deadline of 12:00:40
                    // gives 12:00:10, which is later than now, so the test is reopened; a deadline
                    // of 12:00:20 gives 11:59:50, so it is submitted. A missing deadline makes the
                    // comparison false, so the test is submitted.
                    if (item.CompletedAt is null && item.СanRejoinUntil?.Subtract(TimeSpan.FromSeconds(30)) > DateTimeOffset.Now)
                    {
                        var schedule = await scheduleSource.FindByKeyAsync(item.Id);
                        // A schedule entry that is missing, or is not a test view model, cannot be
                        // reopened, so the cached test is discarded without being submitted.
                        if (schedule.IsDefault() || (schedule as TestItemVm) is null)
                        {
                            Logger.Information("Test with {Id} not found", item.Id);

                            await testCache.Remove(item);
                            continue;
                        }

                        // The open command is awaited, so the loop moves on only after the details
                        // command completes.
                        if (!testIsOpen)
                            await ((TestItemVm) schedule).OpenDetailsCommand.Execute();

                        testIsOpen = true;
                        continue;
                    }

                    response = await apiHandler.TryRequestAsync(ct => testService.Submit(item));

                    // The item leaves the cache on success or on a known server error; an
                    // Unknown error or no error at all keeps it for a retry on the next call.
                    if (response.IsSuccessful || response.Error is not null && response.Error.Code != ErrorCodes.Unknown)
                    {
                        await testCache.Remove(item);

                        count++;
                    }
                }

                // The count includes tests removed after a known server error, not only successful
                // uploads.
                if (count > 0)
                    await dialogService.DisplayAlert(
                        Localize.TestsAutomaticallyUploaded,
                        cancelTitle: Localize.Ok);
            }
            catch (Exception ex)
            {
                // An exception stops the loop, and items not yet processed stay cached for a later
                // call.
                Logger.Error(ex, "SubmitTestProcessing");
            }
        }
    }
}
