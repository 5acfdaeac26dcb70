/*
 * Lesson widget view model that forwards the cache group, item filter, sort comparer and
 * navigation command to WidgetVm, which computes the shown entries and the badge.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using DynamicData;
using ReactiveUI;

namespace SylaLia.V2.ViewModels
{
    public class LessonsWidgetVm : WidgetVm<LessonItemVm>
    {
        public LessonsWidgetVm(IGroup<IWidgetItem, Guid, WidgetType> itemsGroup, Func<LessonItemVm, bool> predicate,
            IComparer<LessonItemVm> sortComparer, ReactiveCommand<Unit, Unit> navigationCommand) : base(itemsGroup,
            predicate, sortComparer, navigationCommand)
        {
        }
    }
}
