using System.Reactive;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.V2.ViewModels.Questions;
using ReactiveUI;
using Splat;
using System.Reactive.Disposables;
using SylaLia.V2.ViewModels.Questions.Answers;

namespace SylaLia.V2.ViewModels
{
    /// <summary>
    /// NotNecessary differs from NoFiles: files exist but do not need caching.
    /// </summary>
    public enum CacheState
    {
        Unknown,
        NoFiles,
        Pending,
        NotNecessary,
        Cached
    }

    /// <summary>
    /// Intact means the cache has not been read yet, which is not the same as empty.
    /// </summary>
    public enum CacheItemsState
    {
        Intact,
        NoItems,
        HasItems
    }

    /// <summary>
    /// A view model of which the navigation stack holds at most one.
    /// </summary>
    public interface IUniqueInStack
    {
    }
}
