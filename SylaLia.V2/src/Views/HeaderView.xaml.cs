/*
 * Header view model that shares a profile, exposes whether any notifications exist for the full
 * day, and offers commands that open overlays or go back. The constructor wires everything once:
 * the notification flag comes from a reactive stream, and each command wraps a single awaited call
 * to the overlay presenter or the navigation service.
 */
#nullable disable
using SylaLia.V2.ItemsSources;
using SylaLia.V2.Models;
using SylaLia.V2.Services;
using SylaLia.V2.Services.OverlayPresenter;
using SylaLia.V2.ViewModels;
using SylaLia.V2.ViewModels.Notifications;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using System;
using System.Reactive;
using System.Reactive.Disposables;


namespace SylaLia.V2.Views
{
    public class HeaderVm : SingletonVm, IHeaderVm
    {
        public HeaderVm(
            IOverlayPresenter overlayPresenter,
            Func<DateTimeInterval, IPushNotificationsIntervalSource> notificationsSourceFactory,
            INavigationService navigationService,
            IProfileVm profileVm)
        {
            Profile = profileVm;

            // A fresh source is built for the full-day interval, and its HasItems stream feeds
            // HasNotifications, which reads false until the stream first emits.
            notificationsSourceFactory.Invoke(DateTimeInterval.FullDay)
                                      .HasItems
                                      .ToPropertyEx(this, x => x.HasNotifications);

            // Each command awaits Show, so it stays busy and cannot run again until the overlay
            // task completes.
            ShowHomeMenuCommand = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    await overlayPresenter.Show<HomeMenuOverlayVm>();
                });

            ShowNotificationsMenuCommand = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    await overlayPresenter.Show<NotificationsOverlayVm>();
                });

            ShowRolesCommand = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    await overlayPresenter.Show<RoleSelectionVm>();
                });

            // Back navigation pops one entry through the navigation service.
            BackNavigationCommand = ReactiveCommand.CreateFromTask(
                async () =>
                {
                    await navigationService.Navigate(NavigationRequest.Pop());
                });
        }

        public IProfileVm Profile { get; }

        /// <summary>
        /// The Fody attribute generates this getter, backed by the ToPropertyEx binding in the
        /// constructor.
        /// </summary>
        [ObservableAsProperty]
        public bool HasNotifications { get; }

        public ReactiveCommand<Unit, Unit> BackNavigationCommand { get; }

        public ReactiveCommand<Unit, Unit> ShowNotificationsMenuCommand { get; }

        public ReactiveCommand<Unit, Unit> ShowRolesCommand { get; }

        public ReactiveCommand<Unit, Unit> ShowHomeMenuCommand { get; }
    }
}
