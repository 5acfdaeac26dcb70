/*
 * Drives the code-entry step of phone sign-in. The typed code is checked against the requested
 * length and, once it matches, sent with the phone number to the account service's authenticate
 * command. The outcome sets CodeStatus; an incorrect status is shown briefly, then reset to None,
 * which in turn clears UserCode. A private CanReset flag goes false whenever RequestCodeCommand
 * produces a result, which starts a ten-second countdown in RemainSecondsToVerify, and it gates
 * ResetCommand, which returns the flow to the phone stage. The subscriptions made in the
 * constructor are disposed with Lifetime.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.Plugin.PhoneNumber;
using SylaLia.V2.Services;
using SylaLia.V2.Services.DialogService;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels
{
    public abstract class CodeVerificationVm : PhoneVm
    {

        private UserCodeValidationStatus codeStatus;

        private string userCode;

        private int remainSecondsToVerify;

        [Reactive]
        public UserCodeValidationStatus CodeStatus
        {
            get => codeStatus;
            private set => this.RaiseAndSetIfChanged(ref codeStatus, value);
        }


        [Reactive]
        public string UserCode
        {
            get => userCode;
            set => this.RaiseAndSetIfChanged(ref userCode, value);
        }

        /// <summary>
        /// Counts down from nextRequestDelay to 0 while CanReset is false; it is written from the
        /// task pool scheduler, not the main thread.
        /// </summary>
        [Reactive]
        public int RemainSecondsToVerify
        {
            get => remainSecondsToVerify;
            private set => this.RaiseAndSetIfChanged(ref remainSecondsToVerify, value);
        }


        /// <summary>
        /// Seconds in the countdown started after a code request; it is also the number of
        /// one-second ticks the timer takes.
        /// </summary>
        const int nextRequestDelay = 10;

        readonly bool stringMode;

        /// <summary>
        /// Minimum accepted length only when RequestedCodeLength is 0; with a known length, the
        /// code must match it exactly.
        /// </summary>
        const int minCodeLength = 4;
        /// <summary>
        /// An incorrect code triggers a delayed reset only when RequestedCodeLength is at least
        /// this: a length of 6 resets, a length of 4 does not.
        /// </summary>
        const int twilioCodeLength = 6;

        protected CodeVerificationVm(IAuthService authService,
                                     IAccountService accountService,
                                     IDialogService dialogService,
                                     ILocaleService localeService,
                                     Func<PhoneNumberUtil, Action<CountryCode>, CodeSelectionVm> codeSelectionVmFactory)
            : base(authService, dialogService, localeService, codeSelectionVmFactory)
        {
            // when true, you can reset the request code delay
            CanReset = true;
            // CanReset starts true, so ResetCommand can run before any code has been requested.
            // This initial None also passes through the sampled CodeStatus pipeline below and
            // clears UserCode after about 300 ms.
            CodeStatus = UserCodeValidationStatus.None;

            // reset request code
            ResetCommand = ReactiveCommand.CreateFromObservable<string, Unit>(s =>
                                                                           Observable.FromAsync(
                                                                               async () =>
                                                                               {
                                                                                   // The argument goes to Task.Delay, which takes
                                                                                   // milliseconds, so "500" waits half a second; null,
                                                                                   // empty or non-numeric input skips the wait.
                                                                                   if (!string.IsNullOrEmpty(s) &&
                                                                                       int.TryParse(s,
                                                                                                    out var sec))
                                                                                   {
                                                                                       await Task.Delay(sec);
                                                                                   }

                                                                                   // Moving to the phone stage clears UserCode through
                                                                                   // the AuthStageChange merge below, and a
                                                                                   // Code-to-Phone change also sets CanReset true.
                                                                                   AuthStage = AuthorizationStage.Phone;
                                                                               }),
                                                                           this.WhenAnyValue(p => p.CanReset));

            // With RequestedCodeLength 6, "12345" gives false and "123456" gives true; with length
            // 0, any code of four or more characters passes.
            this.WhenAnyValue(p => p.RequestedCodeLength, p => p.UserCode,
                              (length, code) => !string.IsNullOrEmpty(code) &&
                                                (length == 0
                                                     ? code.Length >= minCodeLength
                                                     : code.Length == RequestedCodeLength))
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, x => x.CanVerifyCode)
                .DisposeWith(Lifetime);

            // Created without a can-execute observable, so CanVerifyCode does not gate this
            // command here.
            VerifyCodeCommand = ReactiveCommand.CreateFromObservable(() =>
                                                                   Observable.FromAsync(
                                                                       async () =>
                                                                       {
                                                                           // A result with no value means no error code came
                                                                           // back; success is then decided by
                                                                           // IsAuthenticatedObservable, not by this result.
                                                                           var result =
                                                                               await accountService
                                                                                    .AuthenticateCommand.Execute(
                                                                                        (phone: PhoneNumber,
                                                                                         code: UserCode));
                                                                           Logger.Information(
                                                                               "Error code is {ErrorCode}, in VerifyCodeCommand",
                                                                               result);

                                                                           if (result.HasValue)
                                                                           {
                                                                               switch (result)
                                                                               {
                                                                                   // wrong code
                                                                                   case ErrorCodes.SmsCodeIncorrect:
                                                                                       // NotValid does not last: the sampled pipeline below
                                                                                       // turns it back to None, which also empties
                                                                                       // UserCode.
                                                                                       CodeStatus = UserCodeValidationStatus.NotValid;

                                                                                       // request new code in case of entering code is incorrect
                                                                                       if (RequestedCodeLength >= twilioCodeLength)
                                                                                       {
                                                                                           // Asks for the phone stage again after 500 ms.
                                                                                           // ResetCommand's can-execute follows CanReset, so
                                                                                           // during the countdown this reset does not go
                                                                                           // through.
                                                                                           ResetCommand.ExecuteSafe("500");
                                                                                       }

                                                                                       await dialogService.DisplayAlert(Localize.CodeIsIncorrect, "", Localize.Ok, "");

                                                                                       // Returning here skips the authentication check for
                                                                                       // a wrong code.
                                                                                       return;
                                                                                   case ErrorCodes.SmsCodeNotFound:
                                                                                       // A missing code re-enables reset at once, without
                                                                                       // waiting for the countdown. Execution then falls
                                                                                       // through to the authentication check, as it does
                                                                                       // for error codes other than these two.
                                                                                       CanReset = true;
                                                                                       break;
                                                                               }
                                                                           }

                                                                           // check for authorization
                                                                           var isAuthenticated = await
                                                                               accountService
                                                                                       .IsAuthenticatedObservable
                                                                                       .Take(1);
                                                                           Logger.Information(
                                                                               "User is authenticated - {IsAuthenticated}, in VerifyCodeCommand",
                                                                               isAuthenticated);

                                                                           // Only the first value of IsAuthenticatedObservable
                                                                           // is read after authenticating. If it is false, an
                                                                           // alert is shown and the status is set to None,
                                                                           // which then clears the entered code.
                                                                           if (isAuthenticated)
                                                                           {
                                                                               CodeStatus = UserCodeValidationStatus.Valid;
                                                                           }
                                                                           else
                                                                           {
                                                                               await dialogService.DisplayAlert(Localize.AuthorizationError, "", Localize.Ok, "");

                                                                               CodeStatus = UserCodeValidationStatus.None;
                                                                           }
                                                                       }));

            // Every RequestCodeCommand result disables reset and so starts the countdown. A result
            // that arrives while CanReset is already false raises no change, so a running
            // countdown is not restarted.
            RequestCodeCommand.ObserveOn(RxApp.MainThreadScheduler).Subscribe(_ => CanReset = false)
                              .DisposeWith(Lifetime);

            // auto verify the code if OTP is entered
            this.WhenAnyValue(p => p.UserCode).Do(code =>
            {
                // A code is sent automatically only when a length is known and reached exactly;
                // for example, with length 6 the sixth character runs VerifyCodeCommand. With
                // length 0, nothing is sent automatically.
                Logger.Information("Code: {Code}", code);
            }).Where(code =>
                         RequestedCodeLength != 0 && !string.IsNullOrEmpty(code) && code.Length == RequestedCodeLength)
                .Subscribe(a => VerifyCodeCommand.ExecuteSafe())
                .DisposeWith(Lifetime);

            // Sample emits at most one status per 300 ms window, the latest one, so quick status
            // flips collapse to their final value before they are logged and acted on.
            var clear = this.WhenAnyValue(p => p.CodeStatus)
                            .DistinctUntilChanged()
                            .Sample(TimeSpan.FromMilliseconds(300))
                            .Do(x => Logger.Information("Code validation: {CodeStatus}", x));

            // A NotValid sample is reset to None after another 300 ms, so the incorrect state
            // stays visible for roughly 300–600 ms.
            clear.Where(s => s == UserCodeValidationStatus.NotValid)
                 .Delay(TimeSpan.FromMilliseconds(300)).ObserveOn(RxApp.MainThreadScheduler)
                 .Subscribe(s => CodeStatus = UserCodeValidationStatus.None)
                 .DisposeWith(Lifetime);

            // clean up when user resend request and input changes
            // clean up when user input changes
            Observable.Merge(clear.Select(s => s == UserCodeValidationStatus.None)
                                  .Where(s => s),
                             AuthStageChange.Select(a => a.Item2 == AuthorizationStage.Phone))
                      .ObserveOn(RxApp.MainThreadScheduler)
                      .Subscribe(a => UserCode = string.Empty)
                      .DisposeWith(Lifetime);

            // timer for enabling RequestCode command
            var countdown = new SerialDisposable().DisposeWith(Lifetime);
            // Each time CanReset turns false, the value is set to 10 and a new one-second interval
            // replaces any earlier one in the SerialDisposable. Take captures 10 at that moment,
            // so the value ticks 9, 8 … 0, and on completion CanReset becomes true again.
            this.WhenAnyValue(p => p.CanReset)
                .Where(canRequestCode => !canRequestCode)
                .Subscribe(s =>
                {
                    RemainSecondsToVerify = nextRequestDelay;
                    countdown.Disposable = Observable.Interval(TimeSpan.FromSeconds(1))
                              .ObserveOn(RxApp.TaskpoolScheduler)
                              .Take(RemainSecondsToVerify)
                              .Subscribe(a => RemainSecondsToVerify -= 1, () => CanReset = true);
                })
                .DisposeWith(Lifetime);

            // Leaving the code stage for the phone stage re-enables reset. It does not dispose a
            // running countdown, which keeps ticking and sets CanReset true again when it ends.
            AuthStageChange.Where(x => x.Item2 == AuthorizationStage.Phone &&
                                       x.Item1 == AuthorizationStage.Code)
                           .Do(a => { })
                           .Subscribe(a => CanReset = true)
                           .DisposeWith(Lifetime);
        }


        private readonly ObservableAsPropertyHelper<bool>? canVerifyCodeHelper;

        /// <summary>
        /// Reads false whenever no helper value is available.
        /// </summary>
        [ObservableAsProperty]
        public bool CanVerifyCode => canVerifyCodeHelper?.Value ?? false;


        public ReactiveCommand<Unit, Unit> VerifyCodeCommand { get; }

        private bool canReset;

        /// <summary>
        /// Gates ResetCommand and drives the countdown. It is set false by each request-code result
        /// and set true at construction, when the countdown ends, on SmsCodeNotFound, and on a
        /// Code-to-Phone stage change.
        /// </summary>
        [Reactive]
        private bool CanReset
        {
            get => canReset;
            set => this.RaiseAndSetIfChanged(ref canReset, value);
        }

        /// <summary>
        /// Takes an optional delay string in milliseconds that runs before the stage returns to
        /// Phone; can execute only while CanReset is true.
        /// </summary>
        public ReactiveCommand<string, Unit> ResetCommand { get; }
    }
}
