/*
 * Holds the authorization token, loading it at construction from secure storage on Android or
 * plain preferences elsewhere, and sets up bindings that store each later change. Construction
 * order matters: the token is loaded, then the store-on-change binding is set up, then the token
 * is validated, so a token cleared during validation is a change made after the binding exists.
 * The token is dropped when its state is Null or when a different API host was last used.
 * Refreshing is delegated to RefreshTokenDelegate through a shared wait handler, and unauthorized
 * handling first notifies UnauthorizedProcessingDelegate.
 */
using Campus.API.V2.RestClient.Token;
using Campus.Common.SharedHelpers.Helpers;
using ReactiveUI.Fody.Helpers;
using Serilog;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SylaLia.V2.Services.Token
{
	public class TokenProvider : ReactiveUI.ReactiveObject, ITokenProvider
	{
		/// <summary>
		/// Compared with the host stored from the previous run, so that a token from a different
		/// host is discarded.
		/// </summary>
		const string CurrentApiHost = "https://api.school-portal.example";

		readonly FirstActsIdlersWaitHandler refreshedAuthorizationTokenHandler = new FirstActsIdlersWaitHandler();
		readonly IPreferencesService        preferences;

		ILogger Logger { get; }

		[Reactive] string LastUsedApiHost { get; set; }

		[Reactive] public TokenInfo AuthorizationToken { get; set; }


		public TokenProvider(
			IPreferencesService preferences
		) {
			this.preferences = preferences;
			
			Logger = LoggerEx.Logger(this);
			
			GetTokens();
			BindTokens();
			
			ValidateTokens();
		}

		/// <summary>
		/// The optional delegate is notified before the token is cleared.
		/// </summary>
		public void ProcessUnauthorized()
		{
			Logger.Information("Unauthorized processing ...");
			UnauthorizedProcessingDelegate?.ProcessUnauthorized();
			
			AuthorizationToken = null;

		}

		public IRefreshTokensDelegate     RefreshTokenDelegate      { get; set; }
		public IUnauthorizedProcessingDelegate UnauthorizedProcessingDelegate { get; set; }

		public Task RefreshAuthorizationToken()
		{
			// With no delegate set, the function returns a faulted task carrying
			// ApplicationException instead of throwing.
			return refreshedAuthorizationTokenHandler.Perform(() =>
				RefreshTokenDelegate?.RefreshAuthorizationToken() ??
				Task.FromException(new ApplicationException("RefreshTokenDelegate is not set while performing RefreshAuthorizationToken!"))
			);
		}


		void GetTokens()
		{
			// The legacy conversion of the stored token from a plain string to TokenInfo is
			// requested before the token is read.
			preferences.Migration.PerformIfUnaware(MigrationFlag.TokenPrefPropsChangedFromStringToTokenInfo,
				() => MigrateTokenFromStringToTokenInfo(nameof(AuthorizationToken))
			);

			AuthorizationToken = Device.RuntimePlatform == Device.Android ?
				preferences.GetSecureAsync<TokenInfo>(nameof(AuthorizationToken)).Result : // Sync since should be syncronized before App init
				preferences.Get<TokenInfo>(nameof(AuthorizationToken));
		}

		void BindTokens()
		{
			if (Device.RuntimePlatform == Device.Android) {
				preferences.StoreSecureWhenChanged(this, x => x.AuthorizationToken);
			} else {
				preferences.StoreWhenChanged(this, x => x.AuthorizationToken);
			}
		}

		/// <summary>
		/// Examples: no stored host leaves only the Null-state check; a stored host equal to
		/// CurrentApiHost passes; any other stored host forces ProcessUnauthorized. The current
		/// host is then stored for the next run.
		/// </summary>
		void ValidateTokens()
		{
			LastUsedApiHost = preferences.Get<string>(nameof(LastUsedApiHost));

			if (
				AuthorizationToken.State() == TokenState.Null ||
				!String.IsNullOrEmpty(LastUsedApiHost) && LastUsedApiHost != CurrentApiHost
			) {
				ProcessUnauthorized();
			}

			LastUsedApiHost = CurrentApiHost;
			preferences.SetOrRemove(nameof(LastUsedApiHost), LastUsedApiHost);
		}
		
		/// <summary>
		/// A null or empty stored string means nothing needs converting; on Android the conversion
		/// runs in a Task.Run that is not awaited.
		/// </summary>
		void MigrateTokenFromStringToTokenInfo(string tokenName)
		{
			if (Device.RuntimePlatform == Device.Android) {
				Task.Run(async () => {
					string rawToken = await preferences.GetSecureAsync<string>(tokenName);
					if (String.IsNullOrEmpty(rawToken)) {
						return;
					}

					var token = TokenInfo.Create(rawToken);
					await preferences.SetOrRemoveSecureAsync(tokenName, token);
				});
			} else {
				string rawToken = preferences.Get<string>(tokenName);
				if (String.IsNullOrEmpty(rawToken)) {
					return;
				}

				var token = TokenInfo.Create(rawToken);
				preferences.SetOrRemove(tokenName, token);
			}
		}
	}
}
