/*
 * Gives average course grades their own interval source type and interface. It passes the starting
 * DateTimeInterval and the full items source straight to the generic IntervalSource base and adds
 * no behavior.
 */
using System;
using SylaLia.V2.Models;
using SylaLia.V2.Services;
using SylaLia.V2.ViewModels;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;

namespace SylaLia.V2.ItemsSources
{
    public interface IAverageGradesIntervalSource : IIntervalSource<Guid, AverageGradesItemModel, AverageCourseGradesItemVm>
    {
    }

    public class AverageGradesIntervalSource : IntervalSource<Guid, AverageGradesItemModel, AverageCourseGradesItemVm>, IAverageGradesIntervalSource
    {
        public AverageGradesIntervalSource(DateTimeInterval initialInterval, IItemsSource<Guid, AverageGradesItemModel, AverageCourseGradesItemVm> fullSource)
            : base(initialInterval, fullSource) { }
    }
}
