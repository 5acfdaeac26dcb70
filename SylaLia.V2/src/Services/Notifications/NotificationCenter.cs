/*
 * Receives OneSignal push notifications and runs each one through a serialized pipeline: it
 * converts the payload to PushNotificationData, drops ids seen recently, lets registered handlers
 * dismiss it, and then either hands it to the intent manager when the user opened it or shows it
 * as an overlay. Ids are remembered in a list that a periodic action empties every 30 seconds, and
 * Suspend and Resume toggle that action. Synchronize waits for a signed-in user, registers for
 * pushes and tags the device with the user's id, and Wipe removes those tags and clears stored
 * notifications. ReadyObservable reports whether synchronization has been done since the last
 * wipe.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using SylaLia.V2.Models.Notifications;
using SylaLia.V2.ViewModels.Notifications;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using ReactiveUI;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Helpers.PeriodicContainer;
using Campus.Common.SharedHelpers.Models;
using SylaLia.V2.Services.OverlayPresenter;
using Serilog;
using Xamarin.Essentials;

namespace SylaLia.V2.Services.Notifications
{
    public class NotificationCenter : IUserResource, ISynchronizable, IClearableResource, ISuspendable
    {
        private readonly ILogger logger;
        private readonly IIntentManager intentManager;
        private readonly Func<PushNotificationData, NotificationLastOverlayVm> overlayVmFactory;
        private readonly INotificationsCleaner cleaner;
        private readonly IAccountService accountService;
        private readonly IItemsRepository<Guid, PushNotificationData> repository;
        private readonly IOverlayPresenter overlayPresenter;
        /// <summary>
        /// Periodic job that empties receivedNotifications; Resume and Suspend reset it with true
        /// and false.
        /// </summary>
        private readonly IPeriodicAction cleanupPeriodic;

        /// <summary>
        /// Serializes the whole handling of a notification, including its awaits, which a plain
        /// lock cannot span.
        /// </summary>
        private readonly SemaphoreSlim receiveLock = new SemaphoreSlim(1, 1);
        private readonly object notificationsLock = new object();
        /// <summary>
        /// Ids handled since the last periodic clear; a repeated id within that window is ignored.
        /// </summary>
        private readonly List<Guid> receivedNotifications = new List<Guid>();
        /// <summary>
        /// Starts as false, and as a BehaviorSubject it replays the latest value to new
        /// subscribers.
        /// </summary>
        private readonly ISubject<bool> readySubject = new BehaviorSubject<bool>(false);
        private readonly List<INotificationHandler> notificationHandlers = new List<INotificationHandler>();

        /// <summary>
        /// Tag keys set in Synchronize and deleted in Wipe.
        /// </summary>
        private const string UserIdTag = "userId";
        private const string GroupTag = "group_user";
        
        public NotificationCenter(IIntentManager intentManager,
            IAccountService accountService,
            Func<PushNotificationData, NotificationLastOverlayVm> overlayVmFactory,
            IItemsRepository<Guid, PushNotificationData> repository,
            INotificationsCleaner cleaner,
            IOverlayPresenter overlayPresenter,
            IAppTrackingService trackingService,
            Func<IPeriodicContainer> periodicContainer)
        {
            logger = this.Logger();
            this.intentManager = intentManager;
            this.repository = repository;
            this.overlayVmFactory = overlayVmFactory;
            this.overlayPresenter = overlayPresenter;
            this.accountService = accountService;
            this.cleaner = cleaner;
            
            // Every 30 seconds the list of recent ids is emptied under notificationsLock, with a
            // log line only when it actually held entries.
            cleanupPeriodic = periodicContainer.Invoke().Register(TimeSpan.FromSeconds(30), () =>
            {
                lock (notificationsLock)
                {
                    if (receivedNotifications.NotNullAndAny())
                    {
                        receivedNotifications.Clear();
                        logger.Information($"{nameof(receivedNotifications)}.{nameof(receivedNotifications.Clear)}())");
                    }
                }
            }, false);

            // Captured by the received callback so that only the first received notification can
            // count as opened natively, and only when the app was started by tapping a remote
            // notification.
            var firstIsCheckedForOpenedNative = false;
            
            OneSignal.Current
                .StartInit("YOUR_ONESIGNAL_APP_ID")
                .Settings(new Dictionary<string, bool>
                {
                    {"kOSSettingsKeyAutoPrompt", false},
                    {"kOSSettingsKeyInAppLaunchURL", false}
                })
                .HandleNotificationReceived(async osNotification =>               
                {
                    // Received notifications are ignored unless the tracking state is active;
                    // opened notifications skip this check.
                    if (!trackingService.CurrentState.IsActive())
                    {
                        return;
                    }
                    
                    // For example, on a launch from a tapped notification, the first received
                    // payload goes to the intent manager, and later ones become overlays.
                    await HandleNotification(osNotification, !firstIsCheckedForOpenedNative && App.StartingFromRemoteNotificationOpened);
                    firstIsCheckedForOpenedNative = true;
                })
                .HandleNotificationOpened(async result =>                  
                {
                    // A null result passes a null notification on.
                    var notification = result?.notification;
                    await HandleNotification(notification, true);
                })
                .InFocusDisplaying(OSInFocusDisplayOption.None)
                .EndInit();
        }
        
        public void AddHandler(INotificationHandler handler)
        {
            // The handler list's SyncRoot is the same lock HandleNotification holds while it asks
            // handlers whether to dismiss, so the list cannot change mid-check.
            lock (((ICollection)notificationHandlers).SyncRoot)
            {
                if (!notificationHandlers.Contains(handler))
                {
                    notificationHandlers.Add(handler);
                }
            }
        }
        
        /// <summary>
        /// Same as AddHandler, but returns a disposable that removes the handler; disposing it more
        /// than once does nothing extra because of the Contains check.
        /// </summary>
        public IDisposable AddHandlerEx(INotificationHandler handler)
        {
            lock (((ICollection)notificationHandlers).SyncRoot)
            {
                if (!notificationHandlers.Contains(handler))
                {
                    notificationHandlers.Add(handler);
                }
            }

            return Disposable.Create(() =>
            {
                lock (((ICollection)notificationHandlers).SyncRoot)
                {
                    if (notificationHandlers.Contains(handler))
                    {
                        notificationHandlers.Remove(handler);
                    }
                }
            });
        }

        public void RemoveHandler(INotificationHandler handler)
        {
            lock (((ICollection)notificationHandlers).SyncRoot)
            {
                if (notificationHandlers.Contains(handler))
                {
                    notificationHandlers.Remove(handler);
                }
            }
        }
        
        private async Task HandleNotification(OSNotification osNotification, bool isOpenedNative = false)
        {
            logger.Information("HandleNotification - osNotification: {@OsNotification}, isOpenedNative: {IsOpenedNative}", osNotification, isOpenedNative);

            PushNotificationData notification;

            
                // Uses the explicit conversion from OSNotification to PushNotificationData.
                notification = (PushNotificationData) osNotification;

                // Payloads with no data or an empty Guid id are dropped before any lock is taken.
                if (notification.IsDefault() || notification.Id.IsDefaultStruct())
                {
                    return;
                }

                logger.Information("Parsed - {NotificationId}, {EventType}", notification.Id, notification.EventType.ToString());

                await receiveLock.WaitAsync();

                try
                {
                    lock (notificationsLock)
                    {
                        // The check and the insert happen under one lock, so the second arrival of
                        // an id within the cleanup window is dropped, whichever callback delivered
                        // it.
                        if (!receivedNotifications.Contains(notification.Id))
                        {
                            receivedNotifications.Add(notification.Id);
                            logger.Information("Notification added {NotificationId}", notification.Id);
                        }
                        else
                        {
                            logger.Information("Notification already received {NotificationId}", notification.Id);
                            // Returning inside the try still runs the finally, so the semaphore is
                            // released.
                            return;
                        }
                    }

                    logger.Information("Receiving - {NotificationId}, {EventType}", notification.Id, notification.EventType.ToString());

                    lock (((ICollection)notificationHandlers).SyncRoot)
                    {
                        // If any handler dismisses the notification, a received one is stored in
                        // the repository and an opened one is simply dropped; neither is shown.
                        if(notificationHandlers.Any(h => h.ShouldDismissNotification(notification)))
                        {
                            if (!isOpenedNative)
                            {
                                repository.AddOrUpdate(notification);
                            }
                            return;
                        }
                    }

                    // A tapped notification goes straight to the intent manager, and no overlay is
                    // shown.
                    if (isOpenedNative)
                    {
                        await OpenedNative();
                        return;
                    }
                    
                    var vm = overlayVmFactory(notification);
                    // While the overlay is active, its view model is itself a handler, so it can
                    // dismiss notifications that arrive later; deactivation removes it again.
                    vm.WhenActivated(d =>
                        {
                            AddHandler(vm);
                            d.Add(Disposable.Create(() => RemoveHandler(vm)));
                        });
                    
                    // The semaphore is held until the presenter's Show task completes.
                    await overlayPresenter.Show(() => Task.FromResult(vm));

                    async Task OpenedNative()
                    {
                        logger.Information($"{nameof(OpenedNative)}()");
                        await intentManager.Perform(notification);
                    }
                    
                }
                catch (Exception e)
                {
                    // Errors are logged and swallowed, so the OneSignal callback never sees them.
                    LoggerEx.Error(logger, e, nameof(HandleNotification));
                }
                finally
                {
                    receiveLock.Release();
                }
        }
        

       
        
        public void Resume()
        {
            cleanupPeriodic.Reset(true);
        }

        public void Suspend()
        {
            cleanupPeriodic.Reset(false);
        }

        public async Task<bool> Synchronize(CancellationToken ct)
        {
            try
            {
                // Begins with the current user and then follows changes, taking the first non-null
                // user; cancelling the token cancels the wait.
                var user = await accountService.CurrentUserObservable
                    .StartWith(accountService.CurrentUser)
                    .Where(x => !x.IsDefault())
                    .Take(1)
                    .ToTask(ct);

                ct.ThrowIfCancellationRequested();

                OneSignal.Current.RegisterForPushNotifications();

                // Runs when OneSignal reports ids. If the player id is empty, or the push token is
                // empty on a platform other than Android, it only signals ready; otherwise it sets
                // the external user id and the user tags.
                OneSignal.Current.IdsAvailable((playerId, token) =>
                {
                    if (string.IsNullOrEmpty(playerId) || (DeviceInfo.Platform != DevicePlatform.Android && string.IsNullOrEmpty(token)))
                    {
                        readySubject.OnNext(true);
                        return;
                    }
                    
                    var userId = user.Id.ToString();

                    OneSignal.Current.SetExternalUserId(userId);
                    OneSignal.Current.SendTags(new Dictionary<string, string>
                    {
                        {UserIdTag, userId},
                        {GroupTag, "true"}
                    });
                });

                // Ready is signalled without waiting for the ids callback.
                readySubject.OnNext(true);
                
                return true;
            }
            catch (OperationCanceledException)
            {
                logger.Information("Synchronization cancelled");
            }
            catch (Exception e)
            {
                LoggerEx.Error(logger, e, nameof(Synchronize));
            }

            // Reached after cancellation or an error, so false means the device was not
            // registered.
            return false;
        }

        /// <summary>
        /// DistinctUntilChanged collapses the repeated true from the ids callback and from
        /// Synchronize into one emission.
        /// </summary>
        public IObservable<bool> ReadyObservable => readySubject.AsObservable().DistinctUntilChanged();
        /// <summary>
        /// Always returns 0, after clearing tags, the external id and stored notifications and
        /// setting ready back to false.
        /// </summary>
        public Task<int> Wipe()
        {
            OneSignal.Current.DeleteTags(new[] {UserIdTag, GroupTag});
            // The removal result is ignored.
            OneSignal.Current.RemoveExternalUserId(r => { });
			cleaner.ClearAll();
            readySubject.OnNext(false);
            return Task.FromResult(0);
        }

    }
}
