/*
 * Items source for average course grades. It maps each AverageGradesItemModel from the repository
 * to an AverageCourseGradesItemVm through the given transform and overrides only the interval
 * test.
 */
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using System;
using SylaLia.V2.Models;
using SylaLia.V2.Services;
using SylaLia.V2.ViewModels;

namespace SylaLia.V2.ItemsSources
{
    public interface IAverageGradesSource : IItemsSource<Guid, AverageGradesItemModel, AverageCourseGradesItemVm>
    {
    }

    public class AverageGradesSource : ItemsSource<Guid, AverageGradesItemModel, AverageCourseGradesItemVm>, IAverageGradesSource
    {
        public AverageGradesSource(IItemsRepository<Guid, AverageGradesItemModel> repository, Func<AverageGradesItemModel, AverageCourseGradesItemVm> transformFunc)
            : base(repository, transformFunc) { }

        /// <summary>
        /// Returns true for any item, so no interval ever excludes an average.
        /// </summary>
        protected override bool IsItemInInterval(AverageCourseGradesItemVm item, DateTimeInterval interval)
        {
            return true;
        }
    }
}
