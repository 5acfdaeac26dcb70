/*
 * Interval source type for event grades; it hands the initial DateTimeInterval and the full event
 * grades source to the generic IntervalSource base and adds no behavior.
 */
using Campus.API.V2.RestClient.DTOs;
using System;
using SylaLia.V2.Models;
using SylaLia.V2.Services;
using SylaLia.V2.ViewModels;

namespace SylaLia.V2.ItemsSources
{
    public interface IGradesIntervalSource : IIntervalSource<Guid, EventGradeData, EventGradeItemVm>
    {
    }

    public class GradesIntervalSource : IntervalSource<Guid, EventGradeData, EventGradeItemVm>, IGradesIntervalSource
    {
        public GradesIntervalSource(DateTimeInterval initialInterval, IItemsSource<Guid, EventGradeData, EventGradeItemVm> fullSource) : base(initialInterval, fullSource)
        {
        }
    }
}
