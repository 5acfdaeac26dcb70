/*
 * Visit tracking: items carry a schedule id, updatable items also have a visited flag, and an
 * updater acts on either kind.
 */
using SylaLia.V2.Models.Schedule;

namespace SylaLia.V2.ViewModels
{
    public interface IVisitableItem : IScheduleId
    {
    }

    public interface IVisitUpdatableItem : IVisitableItem, IScheduleId
    {
        bool IsVisited { get; set; }
    }

    public interface IVisitUpdater
    {
        void Visit(IVisitableItem item);
        void Update(IVisitUpdatableItem item);
    }
}
