/*
 * Items source for event grades. It maps EventGradeData from the repository to EventGradeItemVm
 * through the given transform and adds only the rule for which grades fall in an interval.
 */
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using System;
using System.Reactive.Linq;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;
using SylaLia.V2.Repositories;
using SylaLia.V2.Services;
using SylaLia.V2.ViewModels;

namespace SylaLia.V2.ItemsSources
{
    public interface IEventsGradesSource : IItemsSource<Guid, EventGradeData, EventGradeItemVm>
    {
    }

    public class EventsGradesSource : ItemsSource<Guid, EventGradeData, EventGradeItemVm>, IEventsGradesSource
    {
        public EventsGradesSource(IItemsRepository<Guid, EventGradeData> repository, Func<EventGradeData, EventGradeItemVm> transformFunc) 
            : base(repository, transformFunc) { }

        protected override bool IsItemInInterval(EventGradeItemVm item, DateTimeInterval interval)
        {
            // An item matches when its start or its end lies in the interval, so an item starting
            // before the interval and ending after it matches neither test.
            return item.StartTime.IsBetween(interval.BeginTime, interval.EndTime) || item.EndTime.IsBetween(interval.BeginTime, interval.EndTime);
        }
    }
}
