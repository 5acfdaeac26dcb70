using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;

namespace SylaLia.V2.ViewModels
{
    /// <summary>
    /// Loads a value off the UI thread and hands it to apply; a failed load calls onError instead.
    /// Disposing the result drops a load still running, so apply is not called.
    /// </summary>
    public class InitHelper
    {
        public IDisposable Setup<T>(Func<Task<T>> load, Action<T> apply, Action onError = null, IScheduler scheduler = null)
        {
            return Observable.FromAsync(load, scheduler ?? RxApp.TaskpoolScheduler)
                .Subscribe(apply, e =>
                {
                    Serilog.Log.Logger.Error(e, "{Place} failed", nameof(InitHelper));
                    onError?.Invoke();
                });
        }
    }
}
