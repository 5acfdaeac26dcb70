/*
 * Lists schedule events restricted to lessons. A static filter with subtype Lesson is passed to
 * the base list as its default, and the constructor applies it as the current filter and sets the
 * title. IsSubjectIdEqual lets the base class's subject filtering match a lesson by its subject's
 * id.
 */
using System;
using System.Linq;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.ItemsSources;
using SylaLia.V2.Models;
using SylaLia.V2.Services.OverlayPresenter;

namespace SylaLia.V2.ViewModels
{
    public class LessonsVm : ScheduleEventsListVm<LessonItemVm>, IUniqueInStack
    {
        /// <summary>
        /// Created once and shared by all instances; it is the filter the base class receives as
        /// its default.
        /// </summary>
        private static readonly ScheduleFilter ScheduleDefaultFilter =
            ScheduleFilter.Default.WithSubtype(CommonScheduleType.Lesson);


        public LessonsVm(
            Func<DateTimeInterval, IScheduleIntervalSource> scheduleSourceFactory, 
            IScheduleService scheduleService, 
            IOverlayPresenter overlayPresenter, 
            Func<ScheduleFilter, ScheduleFilter, ScheduleFilterOverlayVm> filterVmFactory)
                : base(scheduleSourceFactory, scheduleService, overlayPresenter, filterVmFactory, ScheduleDefaultFilter)
        {
            Title = Localize.Lessons;
            Filter = DefaultFilter;
        }

        protected override bool IsSubjectIdEqual(LessonItemVm item, Guid[] subjectIds)
        {
            // True when the lesson's subject id is one of the selected ids.
            return subjectIds.Contains(item.Data.Subject.Id);
        }
    }
}
