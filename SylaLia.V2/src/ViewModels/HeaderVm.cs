/*
 * Header view model with the profile, a notification flag and commands for the back,
 * notifications, home and roles actions; pages expose it through IHeaderContextVm.
 */
using System.Reactive;
using ReactiveUI;

namespace SylaLia.V2.ViewModels
{
    public interface IHeaderVm
    {
        IProfileVm Profile { get; }
        bool HasNotifications { get; }

        ReactiveCommand<Unit, Unit> BackNavigationCommand { get; }
        ReactiveCommand<Unit, Unit> ShowNotificationsMenuCommand { get; }
        ReactiveCommand<Unit, Unit> ShowHomeMenuCommand { get; }

        ReactiveCommand<Unit, Unit> ShowRolesCommand { get; }
    }

    public interface IHeaderContextVm
    {
        IHeaderVm HeaderVm { get; }
    }
}
