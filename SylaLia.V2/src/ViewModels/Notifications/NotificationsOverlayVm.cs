/*
 * Presents the stored push notifications as a bindable list with open, dismiss and clear-all
 * actions. The list and HasItems come from an all-time source that is subscribed once in the
 * constructor and kept alive by the lifetime container until Dispose. Registration with the
 * notification center, by contrast, lasts only while the overlay is active.
 */
#region Usings

using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SylaLia.V2.ItemsSources;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Notifications;
using SylaLia.V2.Services;
using SylaLia.V2.Services.Notifications;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

#endregion

namespace SylaLia.V2.ViewModels.Notifications
{
    public class NotificationsOverlayVm : BaseOverlayVm,
        IDisposable,
        INotificationHandler
    {
        public NotificationsOverlayVm(
            IItemsRepository<Guid, PushNotificationData> repository,
            Func<DateTimeInterval, IPushNotificationsIntervalSource> sourceFactory,
            NotificationCenter notificationCenter,
            INotificationsCleaner cleaner,
            IIntentManager intentManager)
        {
            this.WhenActivated(d =>
            {
                // Registering here and removing in the disposable added below keeps this handler
                // registered only while the overlay is active.
                notificationCenter.AddHandler(this);

                this.HideWith(OpenCommand.Invoked());

                d.Add(Disposable.Create(() => { notificationCenter.RemoveHandler(this); }));
            });

            lifetime = new CompositeDisposable();

            var items = sourceFactory(
                    DateTimeInterval.AllTime)
                .DisposeWith(lifetime);

            // Items are bound into _source on the main thread, and DisposeMany disposes removed
            // items that implement IDisposable.
            items.Source
                .Connect()
                .SubscribeOn(RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _source)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(lifetime);

            // DistinctUntilChanged drops repeated values, so HasItems only raises a change
            // notification when the value actually flips.
            items.HasItems
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, x => x.HasItems)
                .DisposeWith(lifetime);

            // Can execute only while the source reports items; the repository wipe is awaited
            // before the cleaner runs.
            ClearAllCommand = ReactiveCommand.CreateFromTask(
                    async () =>
                    {
                        await repository.Wipe();
                        cleaner.ClearAll();
                    },
                    items.HasItems.ObserveOn(RxApp.MainThreadScheduler));

            // The intent is performed first, and the entry is removed from the repository only
            // after that completes; if Perform throws, the entry stays.
            OpenCommand = ReactiveCommand.CreateFromTask<PushNotificationItemVm, Unit>(async item =>
            {
                await intentManager.Perform(item?.Data);
                repository.Remove(item.Data);
                return Unit.Default;
            });

            // Removes the entry without performing its intent.
            DismissCommand = ReactiveCommand.Create<PushNotificationItemVm, Unit>(item =>
            {
                repository.Remove(item.Data);
                return Unit.Default;
            });
        }

        #region Model

        public ReadOnlyObservableCollection<PushNotificationItemVm> Source => _source;

        [ObservableAsProperty]
        public bool HasItems { get; }

        #endregion

        #region Commands

        public ReactiveCommand<Unit, Unit> ClearAllCommand { get; }

        public ReactiveCommand<PushNotificationItemVm, Unit> OpenCommand { get; }

        public ReactiveCommand<PushNotificationItemVm, Unit> DismissCommand { get; }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Accepts every notification.
        /// </summary>
        public bool ShouldDismissNotification(PushNotificationData notification)
        {
            return true;
        }

        #endregion

        #region Disposable

        public void Dispose()
        {
            lifetime?.Dispose();
        }

        #endregion

        #region Internal Fields

        /// <summary>
        /// Assigned by Bind in the constructor; Source exposes this read-only view.
        /// </summary>
        private ReadOnlyObservableCollection<PushNotificationItemVm> _source;

        private readonly CompositeDisposable lifetime;

        #endregion
    }
}
