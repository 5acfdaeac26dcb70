/*
 * Adds log sharing to the code-verification flow and merges four busy sources into one IsBusy
 * flag. The log command can run only outside production builds. IsBusy turns on at once but turns
 * off only after a quiet period.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Campus.API.V2.RestClient.Services;
using SylaLia.Plugin.PhoneNumber;
using SylaLia.V2.Services;
using SylaLia.V2.Services.DialogService;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using static SylaLia.V2.App;
using static SylaLia.V2.Constants;

namespace SylaLia.V2.ViewModels
{
    public class AuthorizationVm : CodeVerificationVm
    {
        public AuthorizationVm(
            IAuthService authService,
            IAccountService accountService,
            IDialogService dialogService,
            ILocaleService localeService,
            Func<PhoneNumberUtil, Action<CountryCode>, CodeSelectionVm> codeSelectionVmFactory)
            : base(
                authService,
                accountService,
                dialogService,
                localeService,
                codeSelectionVmFactory)
        {
            // The can-execute observable is a single constant value, so the command stays enabled
            // or disabled for the whole lifetime.
            ShareLogCommand = ReactiveCommand.CreateFromObservable(
                () => Observable.FromAsync(LogService.ShareZipLog),
                Observable.Return(!IsProdBuild));

            // The flag is true while any of the three commands or the account service is busy;
            // Skip(1) drops the initial combined value.
            Observable.CombineLatest(
                    VerifyCodeCommand.IsExecuting,
                    RequestCodeCommand.IsExecuting,
                    ShareLogCommand.IsExecuting,
                    accountService.IsBusyObservable,
                    (b1, b2, b3, b4) => b1 || b2 || b3 || b4)
                .Skip(1)
                .Select(b =>
                {
                    // Going idle is delayed by InputThrottle, and Switch drops a pending timer if
                    // busy comes back first. For example, true, then false, then true within
                    // InputThrottle keeps IsBusy true with no flicker.
                    if (b == false)
                    {
                        return Observable
                            .Timer(InputThrottle)
                            .Select(_ => false);
                    }

                    return Observable.Return(true);
                })
                .Switch()
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, x => x.IsBusy);
        }

        public ReactiveCommand<Unit, Unit> ShareLogCommand { get; }

        [ObservableAsProperty]
        public bool IsBusy { get; }
    }
}
