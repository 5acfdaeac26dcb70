/*
 * Turns one widget-type group of a shared item cache into what a dashboard widget shows: the first
 * MaxItems matching items in sorted order, and a "+N" badge for unvisited items. Two independent
 * subscriptions feed Items and MoreCount. Both batch changes over 250 ms on the task pool and
 * publish on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models.Schedule;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels
{
    public class WidgetVm<TItem> : BaseItemVm, IWidget where TItem : IWidgetItem, IReactiveObject
    {
        public const int MaxItems = 3;

        public WidgetVm(IGroup<IWidgetItem, Guid, WidgetType> itemsGroup, Func<TItem, bool> predicate,
            IComparer<TItem> sortComparer, ReactiveCommand<Unit, Unit> navigationCommand)
        {
            Type = itemsGroup.Key;

            // Once placeholders are dropped, items in this group are cast to TItem. An item's
            // Refresh signal re-runs the predicate and the sort for it, and only the top three
            // after sorting reach Items.
            itemsGroup.Cache.Connect().Filter(i => !(i is IWidgetGroupInitializer)).Transform(i => (TItem)i).AutoRefreshOnObservable(i => i.Refresh)
                .Filter(predicate)
                .Batch(TimeSpan.FromMilliseconds(250), RxApp.TaskpoolScheduler)
                .ToSortedCollection(sortComparer)
                .Select(c => c.Take(MaxItems).Select(i => (IWidgetItem) i).VerifyAndCollectToCollection())
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(items => Items = items);

            itemsGroup
                .Cache
                .Connect()
                .AutoRefresh(vm=>vm.IsVisited)
                .Filter(i=> !(i is IWidgetGroupInitializer) && !i.IsVisited)
                .Batch(TimeSpan.FromMilliseconds(250), RxApp.TaskpoolScheduler)
                .ToSignal()
                .Select(_=>itemsGroup.Cache.Items.Count(i=>!(i is IWidgetGroupInitializer) && !i.IsVisited) switch
                {
                    { } value when value > 0 =>$"+{value}",
                    _ => string.Empty                
                })
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm=>vm.MoreCount, scheduler:null);

            NavigationCommand = navigationCommand;
        }

        public WidgetType Type { get; }

        [Reactive]
        public IReadOnlyCollection<IWidgetItem> Items { get; private set; }

        [ObservableAsProperty]
        public string MoreCount { get; }

        public ReactiveCommand<Unit, Unit> NavigationCommand { get; }
    }
}
