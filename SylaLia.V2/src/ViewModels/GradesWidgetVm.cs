/*
 * Widget view model for grade items that passes its cache group, item filter, sort order and
 * navigation command to WidgetVm, which builds the shown entries and the badge.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using DynamicData;
using ReactiveUI;

namespace SylaLia.V2.ViewModels
{
    public class GradesWidgetVm : WidgetVm<EventGradeItemVm>
    {
        public GradesWidgetVm(IGroup<IWidgetItem, Guid, WidgetType> itemsGroup, Func<EventGradeItemVm, bool> predicate,
            IComparer<EventGradeItemVm> sortComparer, ReactiveCommand<Unit, Unit> navigationCommand) : base(itemsGroup,
            predicate, sortComparer, navigationCommand)
        {
        }
    }
}
