/*
 * Supplies schedule events as time items for range queries. The repository's event data is turned
 * into items by the supplied function, and each item is then passed with the teacher and subject
 * caches to ValidateWith, so those caches must be ready before items are read. Range matching is
 * by overlap.
 */
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Repositories;
using SylaLia.V2.Services;
using Campus.Common.SharedHelpers.Extensions;

using System;

namespace SylaLia.V2.ItemsSources
{
    public interface IUserScheduleSource : IItemsSource<Guid, ScheduleEventData, IScheduleTimeItem>
    {
    }

    public class ScheduleItemsSource : ItemsSource<Guid, ScheduleEventData, IScheduleTimeItem>, IUserScheduleSource
    {
        private readonly ICachedItemsProvider<Guid, SubjectData> subjectsCache;
        private readonly ICachedItemsProvider<Guid, TeacherParticipantData> teachersCache;

        /// <summary>
        /// Takes the concrete schedule repository, not the item-repository interface, and hands it
        /// and the conversion function to the base; the two caches are kept for Supplement.
        /// </summary>
        public ScheduleItemsSource(ScheduleRepository repository,
                                   Func<ScheduleEventData, IScheduleTimeItem> scheduleVmFunc,
                                   ICachedItemsProvider<Guid, SubjectData> subjectsCache,
                                   ICachedItemsProvider<Guid, TeacherParticipantData> teachersCache) : base(repository, scheduleVmFunc)
        {
            this.subjectsCache = subjectsCache;
            this.teachersCache = teachersCache;
        }

        /// <summary>
        /// Fills each schedule item from the teacher and subject caches before it is handed out.
        /// </summary>
        protected override IScheduleTimeItem Supplement(IScheduleTimeItem item)
        {
            item.ValidateWith(teachersCache, subjectsCache);
            // The same instance goes back out, so Supplement yields the item it was given.
            return item;
        }

        protected override bool IsItemInInterval(IScheduleTimeItem item, DateTimeInterval interval)
        {
            // Any overlap with the interval counts. This includes an event that spans the whole
            // interval.
            return interval.IsIntersects(new DateTimeInterval(item.StartTime, item.EndTime));
        }
    }
}
