/*
 * Base for authorization screens. It tracks the current AuthorizationStage, exposes each change as
 * a previous/current pair, and offers an always-enabled command that opens legal content by path.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SylaLia.V2.Common;
using SylaLia.V2.Services;
using SylaLia.V2.Services.DialogService;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using static SylaLia.V2.Common.LegalHelper;

namespace SylaLia.V2.ViewModels
{
    public abstract class BaseAuthorizationVm : FactoryVm
    {
        protected BaseAuthorizationVm()
        {
            // StartWith plus Buffer(2, 1) pairs consecutive stages. Moving Phone then Code yields
            // (default, Phone), then (Phone, Code). Publish with RefCount shares one subscription
            // among all subscribers.
            AuthStageChange = this.WhenAnyValue(x => x.AuthStage)
                .StartWith(default(AuthorizationStage))
                .Buffer(2, 1)
                .Select(x => (prev: x[0], current: x[1]))
                .Do(x => Logger.Debug("Auth Stage: prev:{Prev}, current:{Current}", x.prev, x.current))
                .Publish()
                .RefCount();

            // This is set after AuthStageChange is built, so the stream is ready before the first
            // stage exists.
            AuthStage = AuthorizationStage.Phone;

            // Each path is handed to GoToLegal, with the work subscribed on the main thread.
            NavigateToLegalCommand = ReactiveCommand.CreateFromObservable<string, Unit>(
                path => Observable
                        .FromAsync(
                            async () => await GoToLegal(path))
                        .SubscribeOn(RxApp.MainThreadScheduler),
                Observable.Return(true),
                RxApp.MainThreadScheduler);
        }

        public ReactiveCommand<string, Unit> NavigateToLegalCommand { get; }

        protected IObservable<(AuthorizationStage prev, AuthorizationStage current)> AuthStageChange { get; }

        [Reactive]
        public AuthorizationStage AuthStage { get; set; }
    }
}
