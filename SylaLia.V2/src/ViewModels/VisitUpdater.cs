/*
 * Keeps an item's visited flag in step with a persisted cache of visited ids. Visit stores the id,
 * then re-reads it through Update, which sets IsVisited from the lookup.
 */
using System;
using System.Reactive.Linq;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Services.ItemsCache;

namespace SylaLia.V2.ViewModels
{
    public class VisitUpdater : IVisitUpdater
    {
        private readonly IDbCache<Guid, VisitedItem> visitedCache;

        public VisitUpdater(IDbCache<Guid, VisitedItem> visitedCache)
        {
            this.visitedCache = visitedCache;
        }
       
        public void Update(IVisitUpdatableItem item)
        {
            // This is fire-and-forget: any non-default cache entry for the id means visited, and a
            // missing entry sets IsVisited to false.
            Observable.FromAsync(() => visitedCache.GetByKeyAsync(item.Id)).Select(i=>!(i.IsDefault())).Subscribe(isVisited => item.IsVisited = isVisited);
        }

        public void Visit(IVisitableItem item)
        {
            Observable.FromAsync(() => visitedCache.AddOrUpdate(new VisitedItem(item.Id))).Where(b => b).Subscribe(_ =>
            {
                if (item is IVisitUpdatableItem pItem)
                {
                    Update(pItem);
                }
            });
        }
    }
}
