/*
 * Lists schedule events of the Test subtype. The base list starts from the default schedule filter
 * narrowed to Test, this view model sets that as its active filter, and subject filtering matches
 * an item's subject id against the selected ids.
 */
using System;
using System.Linq;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.ItemsSources;
using SylaLia.V2.Models;
using SylaLia.V2.Services.OverlayPresenter;

namespace SylaLia.V2.ViewModels
{
    public class TestsVm : ScheduleEventsListVm<TestItemVm>, IUniqueInStack
    {
        public TestsVm(
            Func<DateTimeInterval, IScheduleIntervalSource> scheduleSourceFactory,
            IScheduleService scheduleService,
            IOverlayPresenter overlayPresenter,
            Func<ScheduleFilter, ScheduleFilter, ScheduleFilterOverlayVm> filterVmFactory)
            : base(scheduleSourceFactory, scheduleService, overlayPresenter, filterVmFactory,
                ScheduleFilter.Default.WithSubtype(CommonScheduleType.Test))
        {
            Title = Localize.Tests;
            Filter = DefaultFilter;
        }

        /// <summary>
        /// An item passes when its subject's id is among the selected ids; an empty array passes no
        /// item.
        /// </summary>
        protected override bool IsSubjectIdEqual(TestItemVm item, Guid[] subjectIds) =>
            subjectIds.Contains(item.Data.Subject.Id);
    }
}
