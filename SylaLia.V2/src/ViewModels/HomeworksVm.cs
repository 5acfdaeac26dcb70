/*
 * Defines three lists of HomeworkItemVm schedule events that share the ScheduleEventsListVm base
 * and differ in the filter passed to it, their title and, for the main list, navigation. Each list
 * starts from ScheduleFilter.Default narrowed to the Homework subtype. The extra list adds the
 * Extra flag, and the past list also sets the Past time state. Each constructor copies
 * DefaultFilter into Filter, and each list matches subject filters by the item's Data.SubjectId.
 * The main list exposes one command that pushes either of the other two lists.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.ItemsSources;
using SylaLia.V2.Models;
using SylaLia.V2.Services.OverlayPresenter;
using ReactiveUI;

namespace SylaLia.V2.ViewModels
{
    public class HomeworksVm : ScheduleEventsListVm<HomeworkItemVm>, IUniqueInStack
    {
        /// <summary>
        /// The four dependencies go to the base unchanged, together with a filter narrowed to the
        /// Homework subtype.
        /// </summary>
        public HomeworksVm(Func<DateTimeInterval, IScheduleIntervalSource> scheduleSourceFactory,
                           IScheduleService                                scheduleService,
                           IOverlayPresenter                               overlayPresenter,
                           Func<ScheduleFilter, ScheduleFilter, ScheduleFilterOverlayVm> filterVmFactory)
            : base(scheduleSourceFactory, scheduleService, overlayPresenter, filterVmFactory,
                   ScheduleFilterEx.WithSubtype(ScheduleFilter.Default, CommonScheduleType.Homework))
        {
            Title = Localize.Homeworks;

            Filter = DefaultFilter;

            // Both push commands are get-only, so they are assigned here. The related command
            // below calls Execute on them only when it runs.
            NavigateToExtraHomeworksCommand
                = NavigationService.CreatePushCommand<IScheduleEventsList, ExtraHomeworksVm>();
            NavigateToPastHomeworksCommand
                = NavigationService.CreatePushCommand<IScheduleEventsList, PastHomeworksVm>();

            // Maps the parameter to one of the two push commands. Any other RelatedHomeworks value
            // yields an empty observable, so the command completes without navigating. Example:
            // executing with RelatedHomeworks.Past runs NavigateToPastHomeworksCommand.
            NavigateToRelatedHomeworksCommand = ReactiveCommand.CreateFromObservable(
                (RelatedHomeworks p) => p switch
                {
                    RelatedHomeworks.Extra => NavigateToExtraHomeworksCommand.Execute(),
                    RelatedHomeworks.Past => NavigateToPastHomeworksCommand.Execute(),
                    _ => Observable.Empty<Unit>(),
                });
        }

        /// <summary>
        /// Returns true when the item's Data.SubjectId is one of subjectIds. An empty array returns
        /// false for every item.
        /// </summary>
        protected override bool IsSubjectIdEqual(HomeworkItemVm item, Guid[] subjectIds)
            => subjectIds.Contains(item.Data.SubjectId);

        /// <summary>
        /// These are private, so outside this class the two lists are reached only through
        /// NavigateToRelatedHomeworksCommand.
        /// </summary>
        private ReactiveCommand<Unit, Unit> NavigateToExtraHomeworksCommand { get; }
        private ReactiveCommand<Unit, Unit> NavigateToPastHomeworksCommand  { get; }

        public ReactiveCommand<RelatedHomeworks, Unit> NavigateToRelatedHomeworksCommand { get; }
    }

    public class ExtraHomeworksVm : ScheduleEventsListVm<HomeworkItemVm>, IUniqueInStack
    {
        /// <summary>
        /// Passes Homework | Extra to the base as one combined subtype value instead of the plain
        /// Homework subtype.
        /// </summary>
        public ExtraHomeworksVm(Func<DateTimeInterval, IScheduleIntervalSource> scheduleSourceFactory,
                                IScheduleService                                scheduleService,
                                IOverlayPresenter                               overlayPresenter,
                                Func<ScheduleFilter, ScheduleFilter, ScheduleFilterOverlayVm> filterVmFactory)
            : base(scheduleSourceFactory, scheduleService, overlayPresenter, filterVmFactory, 
                   ScheduleFilterEx.WithSubtype(ScheduleFilter.Default, CommonScheduleType.Homework | CommonScheduleType.Extra))
        {
            Title = Localize.ExtraHomeworks;

            Filter = DefaultFilter;
        }

        protected override bool IsSubjectIdEqual(HomeworkItemVm item, Guid[] subjectIds)
            => subjectIds.Contains(item.Data.SubjectId);
    }

    public class PastHomeworksVm : ScheduleEventsListVm<HomeworkItemVm>, IUniqueInStack
    {
        /// <summary>
        /// Nests the two filter helpers: the Homework subtype is set on ScheduleFilter.Default
        /// first, and then the Past time state is applied to that result.
        /// </summary>
        public PastHomeworksVm(Func<DateTimeInterval, IScheduleIntervalSource> scheduleSourceFactory,
                               IScheduleService                                scheduleService,
                               IOverlayPresenter                               overlayPresenter,
                               Func<ScheduleFilter, ScheduleFilter, ScheduleFilterOverlayVm> filterVmFactory)
            : base(scheduleSourceFactory, scheduleService, overlayPresenter, filterVmFactory, 
                   ScheduleFilterEx.WithTimeState(
                       ScheduleFilterEx.WithSubtype(ScheduleFilter.Default, CommonScheduleType.Homework), FilterTimeState.Past))
        {
            Title = Localize.PastHomeworks;
            
            Filter = DefaultFilter;
        }

        /// <summary>
        /// Same subject test as the other two lists: the item matches only when its Data.SubjectId
        /// appears in subjectIds.
        /// </summary>
        protected override bool IsSubjectIdEqual(HomeworkItemVm item, Guid[] subjectIds)
            => subjectIds.Contains(item.Data.SubjectId);
    }
}
