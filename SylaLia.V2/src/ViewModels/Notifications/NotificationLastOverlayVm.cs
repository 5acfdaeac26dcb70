/*
 * Shows one incoming push notification as a temporary overlay. The overlay either hides itself
 * after Constants.PushShowTime, storing the notification in the repository, or runs the
 * notification's intent when opened. Its Source item is built once from the data by the supplied
 * transform.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SylaLia.V2.Models.Notifications;
using SylaLia.V2.Services;
using SylaLia.V2.Services.Notifications;
using ReactiveUI;

namespace SylaLia.V2.ViewModels.Notifications
{
    public class NotificationLastOverlayVm : BaseOverlayVm, INotificationHandler
    {
        public NotificationLastOverlayVm(
            PushNotificationData data,
            Func<PushNotificationData, PushNotificationItemVm> transformFunc, 
            IItemsRepository<Guid, PushNotificationData> repository,
            IIntentManager intentManager)
        {
            // Runs on each activation, which comes after the constructor has assigned OpenCommand,
            // so OpenCommand is not null here.
            this.WhenActivated(d =>
            {
                this.HideWith(OpenCommand.Invoked());

                // If OpenCommand emits before the timer fires, TakeUntil completes the sequence,
                // so an opened notification is neither stored nor hidden by the timer.
                Observable.Timer(Constants.PushShowTime)
                    .Select(_ => Unit.Default)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .TakeUntil(OpenCommand)
                    .Do(_ => repository.AddOrUpdate(data))
                    .InvokeCommand(this, x => x.HideCommand)
                    .DisposeWith(d);
            });

            Source = transformFunc.Invoke(data);

            OpenCommand = ReactiveCommand.CreateFromTask(async _ =>
            {
                await intentManager.Perform(Source?.Data);
                return Unit.Default;
            });
        }

        public PushNotificationItemVm Source { get; }

        public ReactiveCommand<Unit, Unit> OpenCommand { get; }

        public bool ShouldDismissNotification(PushNotificationData notification) => true;
    }
}
