/*
 * Test widget view model: it passes the cache group, item filter, comparer and navigation command
 * to WidgetVm, which builds the top entries and the count.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using DynamicData;
using ReactiveUI;

namespace SylaLia.V2.ViewModels
{
    public class TestsWidgetVm : WidgetVm<TestItemVm>
    {
        public TestsWidgetVm(IGroup<IWidgetItem, Guid, WidgetType> itemsGroup, Func<TestItemVm, bool> predicate,
            IComparer<TestItemVm> sortComparer, ReactiveCommand<Unit, Unit> navigationCommand) : base(itemsGroup,
            predicate, sortComparer, navigationCommand)
        {
        }
    }
}
