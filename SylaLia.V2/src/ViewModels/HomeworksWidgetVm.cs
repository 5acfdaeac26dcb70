/*
 * Homework widget view model: it passes the cache group, item filter, comparer and navigation
 * command to WidgetVm, which builds the top entries and the unvisited count.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using DynamicData;
using ReactiveUI;

namespace SylaLia.V2.ViewModels
{
    public class HomeworksWidgetVm : WidgetVm<HomeworkItemVm>
    {
        public HomeworksWidgetVm(IGroup<IWidgetItem, Guid, WidgetType> itemsGroup, Func<HomeworkItemVm, bool> predicate,
            IComparer<HomeworkItemVm> sortComparer, ReactiveCommand<Unit, Unit> navigationCommand) : base(itemsGroup,
            predicate, sortComparer, navigationCommand)
        {
        }
    }
}
