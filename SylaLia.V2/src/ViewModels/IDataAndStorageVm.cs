/*
 * Settings page for data: confirming cache clearing, sharing logs, and toggling whether logs are
 * enabled.
 */
using ReactiveUI;
using System.Reactive;

namespace SylaLia.V2.ViewModels
{
    public interface IDataAndStorageVm : IBaseVm
    {
        ReactiveCommand<Unit, Unit> ConfirmClearCacheCommand { get; }
        ReactiveCommand<Unit, Unit> ShareLogsCommand { get; }
        bool IsLogsEnabled { get; set; }
    }
}
