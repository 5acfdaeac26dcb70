/*
 * Schedule list view model for the user's schedule items: it starts with the base class's default
 * filter as the active one and decides whether an item matches a subject filter by reading the
 * subject id from the item's concrete type.
 */
using System;
using System.Linq;
using SylaLia.V2.ItemsSources;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services.OverlayPresenter;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Resources;

namespace SylaLia.V2.ViewModels
{
    public class ScheduleVm : ScheduleEventsListVm<IScheduleTimeItem>, IUniqueInStack
    {
        public ScheduleVm(
            Func<DateTimeInterval, IScheduleIntervalSource> scheduleSourceFactory, 
            IScheduleService scheduleService,
            IOverlayPresenter overlayPresenter,
            Func<ScheduleFilter, ScheduleFilter, ScheduleFilterOverlayVm> filterVmFactory)
            : base(scheduleSourceFactory, scheduleService, overlayPresenter, filterVmFactory, ScheduleFilter.Default)
        {
            Title = Localize.Schedule;
            // Sets the active filter right away, so the list is first shown with the default
            // filter and not with an empty one.
            Filter = DefaultFilter;
        }

        protected override bool IsSubjectIdEqual(IScheduleTimeItem item, Guid[] subjectIds)
        {
            // Tests and homework carry their subject inside Data, while lessons expose SubjectId
            // directly; for example, a test whose subject is B matches the ids [A, B].
            switch (item)
            {
                case TestItemVm testItem:
                    return subjectIds.Contains(testItem.Data.Subject.Id);
                
                case HomeworkItemVm homeworkItem:
                    return subjectIds.Contains(homeworkItem.Data.Subject.Id);
                
                case LessonItemVm lessonItemVm:
                    return subjectIds.Contains(lessonItemVm.SubjectId);
                
                // Any other item type, null included, throws here, so filtering fails instead of
                // quietly keeping or dropping the item.
                default:
                    throw new NotSupportedException("Not known schedule event type");
            }
        }
    }
}
