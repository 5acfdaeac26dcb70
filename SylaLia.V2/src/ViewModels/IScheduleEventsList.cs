/*
 * Schedule list view model: items grouped by day over an interval, with separate past and future
 * loading flags, scroll limits, and commands to load in either direction or to show a filter.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using ReactiveUI;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Schedule;

namespace SylaLia.V2.ViewModels
{
    public interface IScheduleEventsList : IBaseVm, IHeaderContextVm, ILoadingVm
    {
        string Title { get;  }
        DateTimeInterval Interval {get;}

        bool IsPastLoading { get;  }
        bool IsFutureLoading { get;  }

        bool CanScrollToFuture { get; }
        bool CanScrollToPast { get; }

        ReadOnlyObservableCollection<DailyItemsGroup<IScheduleTimeItem>> Items { get; }

        /// <summary>
        /// The filter command yields the chosen ScheduleFilter as its result.
        /// </summary>
        ReactiveCommand<Unit, ScheduleFilter> ShowFilterCommand { get; }
        ReactiveCommand<Unit, Unit> LoadPastItemsCommand { get; }
        ReactiveCommand<Unit, Unit> LoadFutureItemsCommand { get; }
    }
}
