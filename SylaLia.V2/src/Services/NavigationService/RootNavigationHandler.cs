/*
 * Replaces the root page whenever authentication changes. The new root is HomeVm when the user is
 * authenticated and the token state is ordered after TokenState.Available, and AuthorizationVm
 * otherwise. The keyboard is then dismissed. Nothing happens until Start subscribes.
 */
using System;
using System.Reactive.Linq;
using Campus.API.V2.RestClient.Token;
using SylaLia.V2.Services.PlatformServices;
using SylaLia.V2.ViewModels;
using Serilog;

namespace SylaLia.V2.Services.NavigationService
{
    /// <summary>
    /// A simple composition handler for/of authentication state changes and resulted navigations
    /// </summary>
    public class RootNavigationHandler : IGlobalService
    {
        private readonly INavigationService navigationService;
        private readonly IPlatformDisplayHelper displayHelper;
        private readonly IAccountService accountService;
        private readonly ITokenProvider tokenProvider;

        public RootNavigationHandler(INavigationService navigationService,
			IPlatformDisplayHelper displayHelper,
			IAccountService accountService,
			ITokenProvider tokenProvider)
        {
            this.navigationService = navigationService;
            this.displayHelper = displayHelper;
            this.accountService = accountService;
            this.tokenProvider = tokenProvider;
        }

        public void Start()
        {
            // Skip(1) ignores the first emitted value, so only later changes cause navigation.
            accountService.IsAuthenticatedObservable
                .Skip(1)
                .Subscribe(async isAuthenticated =>
                {
                    Log.Logger.Information("Navigation due to authentication chage: {Authenticated}", isAuthenticated);
					// An authenticated user whose token state is not past Available is still sent
					// to authorization.
					if (isAuthenticated && tokenProvider.AuthorizationToken.State() > TokenState.Available)
                        await navigationService.Navigate<HomeVm>(NavigationRequest<HomeVm>.ReplaceRoot());
                    else await navigationService.Navigate<AuthorizationVm>(NavigationRequest<AuthorizationVm>.ReplaceRoot());
					displayHelper.DismissKeyboard();
                });
        }
    }
}
