/*
 * Drives the phone-number step of authorization by sending the entered number to the auth service
 * to request a code. On success it stores the code length and moves AuthStage to Code. A
 * country-code picker can be pushed, and the dial code it picks goes into PhoneNumberSetter.
 * Requests run only while PhoneNumberIsValid is true, and NumberUtil is shared with the picker
 * until Lifetime clears it.
 */
using System.Net;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.Plugin.PhoneNumber;
using SylaLia.V2.Services;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.Views.Base;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Serilog;

namespace SylaLia.V2.ViewModels
{
    public abstract class PhoneVm : BaseAuthorizationVm
    {
        protected PhoneVm(
            IAuthService authService,
            IDialogService dialogService,
            ILocaleService localeService,
            Func<PhoneNumberUtil, Action<Plugin.PhoneNumber.CountryCode>, CodeSelectionVm> codeSelectionVmFactory)
        {
            string[] countriesSortedByRevelance = { "AE", "IN", "RU", "US" };
            NumberUtil = new PhoneNumberUtil(countriesSortedByRevelance);

            // On disposal the reference is dropped, so NumberUtil reads null after Lifetime ends.
            Lifetime.Add(Disposable.Create(() => NumberUtil = null!));

            // RequestCodeCommand can execute only while PhoneNumberIsValid is true, and this class
            // never sets that flag itself.
            var canInvokeRequest = this.WhenAnyValue(p => p.PhoneNumberIsValid);

            RequestCodeCommand = ReactiveCommand.CreateFromObservable(() => Observable.FromAsync(async () =>
                {
                    var response = await ApiHandler.TryRequestAsync(ct => authService.RequestCode(PhoneNumber));

                    // Only HTTP 200 advances the stage, and a null result gives a code length of
                    // 0. Any other status does nothing unless the error code is UserDoesntExist,
                    // which shows an alert.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        RequestedCodeLength = response.Result?.CodeLength ?? 0;
                        Logger.Information("{Status}, requested code lenght - {CodeLenght}", "Code sent", RequestedCodeLength);
                        AuthStage = AuthorizationStage.Code;
                    }
                    else if (response.Error?.Code == ErrorCodes.UserDoesntExist)
                    {
                        await dialogService.DisplayAlert(Localize.NumberNotFound, "", Localize.Ok);
                    }
                }),
                canInvokeRequest);

            // Pushes a CodeSelectionVm built from the shared NumberUtil. Its callback writes the
            // chosen dial code into PhoneNumberSetter, not PhoneNumber.
            ShowCodeSelectionPage = NavigationEx.CreatePushCommand(NavigationService,
                () => Task.FromResult(codeSelectionVmFactory(NumberUtil, code =>
                    {
                        PhoneNumberSetter = code.DialCodeStr;
                    })));
        }

        [Reactive] public int RequestedCodeLength { get; private set; }

        [Reactive] public string PhoneNumber { get; set; }
        
        [Reactive] public string PhoneNumberSetter { get; set; }

        [Reactive] public bool PhoneNumberIsValid { get; set; }

        public ReactiveCommand<Unit, Unit> RequestCodeCommand { get; }

        public ReactiveCommand<Unit, Unit> ShowCodeSelectionPage { get; }

        public PhoneNumberUtil NumberUtil { get; private set; }
    }
}
