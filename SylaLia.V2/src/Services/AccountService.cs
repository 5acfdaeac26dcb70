/*
 * Keeps the signed-in user, their roles and the current role for a reactive UI, restores them from
 * preferences and saves later changes back through the same bindings. Sign-in has two stages.
 * Authenticate exchanges a phone and code for a token and a role list. Synchronize then repeats
 * Authorize until the user is loaded, the roles are refreshed and a role is chosen and swapped for
 * a role token. The instance is also the token provider's refresh and unauthorized delegate, and
 * can clear all account state when the provider reports an unauthorized token.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.Services;
using Campus.API.V2.RestClient.Token;
using Campus.Common.SharedHelpers.Extensions;
using DynamicData;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;

namespace SylaLia.V2.Services
{
    /// <summary>
    /// Implements the token provider's delegate interfaces, and the constructor registers this
    /// instance as both delegates on that provider.
    /// </summary>
    public class AccountService : ReactiveObject, IAccountService, ISynchronizable, IRefreshTokensDelegate, IUnauthorizedProcessingDelegate
    {
        private readonly ITokenProvider   tokenProvider;
        private readonly IApiHandlerService apiHandlerService;
        private readonly IAuthService      authService;
        private readonly IUsersService     usersService;
        
        /// <summary>
        /// True when Authorize picked the role automatically rather than the user choosing it;
        /// NeedSetRole uses this to ask for a choice when more than one role exists.
        /// </summary>
        private bool isDefaultRole;

        public AccountService(ITokenProvider tokenProviderService, IPreferencesService preferencesService, IApiHandlerService apiService, IAuthService authApiService, IUsersService usersApiService)
        {
            this.Logger = LoggerEx.Logger<AccountService>(this);
            
            this.apiHandlerService    = apiService;
            this.authService          = authApiService;
            this.usersService         = usersApiService;
            this.tokenProvider        = tokenProviderService;
            this.tokenProvider.RefreshTokenDelegate           = this;
            this.tokenProvider.UnauthorizedProcessingDelegate = this;

            // Logging sits before DistinctUntilChanged, so repeated values are logged but not
            // forwarded; Publish().RefCount() shares one underlying subscription among all
            // subscribers.
            this.CurrentRoleObservable = this.WhenAnyValue(x => x.CurrentRole).Do(role => this.Logger.Information("CurrentRole emit: {RoleId}", role?.Id)).DistinctUntilChanged().Publish().RefCount();
            // No DistinctUntilChanged here; UpdateUser compares the users before it sets one.
            this.CurrentUserObservable = this.WhenAnyValue(x => x.CurrentUser).Do(user => this.Logger.Information("CurrentUser emit: {UserName}", user?.GetFullName())).Publish().RefCount();
            // Must run after both observables above exist, because BindProperties hands them to
            // the preferences service; cached values are restored before the observables below are
            // built.
            this.BindProperties(preferencesService);
            
            // Any token state other than Invalid counts as authenticated, and a value is emitted
            // only when that boolean flips.
            this.IsAuthenticatedObservable = tokenProvider.WhenAnyValue(x => x.AuthorizationToken).Select(x => x.State() != TokenState.Invalid).DistinctUntilChanged();
            
            // Ready turns true once a role with a non-default id is set, for example after
            // Synchronize picks one.
            this.ReadyObservable = this.WhenAnyValue(x => x.CurrentRole).Select(x => x.IsDefaultIdModel() == false).DistinctUntilChanged();
            
            // The role command can run only while the role list passes NotNullAndHasNotDefault and
            // the token is not invalid; CombineLatest yields nothing until both sources have
            // emitted.
            var canCommand = Observable.CombineLatest(this.WhenAnyValue(x => x.AvailableRoles).Select(x => x.NotNullAndHasNotDefault()), this.IsAuthenticatedObservable, (a, b) => a & b);
            this.AuthorizeWithRoleCommand = ReactiveCommand.CreateFromTask<Guid, bool>(this.ChangeCurrentRoleId, canCommand);
            this.AuthenticateCommand      = ReactiveCommand.CreateFromTask<(string, string), ErrorCodes?>(pair => this.Authenticate(pair.Item1, pair.Item2));
            // Busy while either command is executing.
            this.IsBusyObservable         = Observable.CombineLatest(this.AuthorizeWithRoleCommand.IsExecuting, this.AuthenticateCommand.IsExecuting, (e1, e2) => e1 | e2).DistinctUntilChanged();

            // StartWith pushes the user restored from preferences, so LogService gets it at once
            // instead of waiting for the next change.
            this.CurrentUserObservable.StartWith(this.CurrentUser).DistinctUntilChanged().Subscribe(u => LogService.SetUser(u));
        }
             

        private void BindProperties(IPreferencesService preferencesService)
        {
            // Each property takes its cached value for its name key and passes the stream of later
            // values for that key; AvailableRoles has no shared observable, so WhenAnyValue is
            // passed directly.
            this.AvailableRoles = preferencesService.BindSerializable<IList<UserOrganizationRole>>(nameof(this.AvailableRoles), this.WhenAnyValue(x => x.AvailableRoles));
            this.CurrentRole    = preferencesService.BindSerializable<UserOrganizationRole>(nameof(this.CurrentRole), this.CurrentRoleObservable);
            this.CurrentUser    = preferencesService.BindSerializable<User>(nameof(this.CurrentUser), this.CurrentUserObservable);
            this.Logger.Debug("Set from cache: Roles count: {RolesCount}, CurrentRole id: {RoleId}, CurrentUser id: {UserId}", this.AvailableRoles?.Count, this.CurrentRole?.Id, this.CurrentUser?.Id);
        }

        [Reactive]
        public IList<UserOrganizationRole> AvailableRoles { get; private set; }

        [Reactive]
        public UserOrganizationRole        CurrentRole    { get; private set; }

        [Reactive]
        public User                        CurrentUser    { get; private set; }


        public IObservable<UserOrganizationRole> CurrentRoleObservable { get; }

        public IObservable<User> CurrentUserObservable { get; }

        



        public IObservable<IList<UserOrganizationRole>> AvailableRolesObservable => this.WhenAnyValue(x => x.AvailableRoles);
        /// <summary>
        /// Example: two roles with CurrentRole null gives true; a single role always gives false,
        /// whatever the role state.
        /// </summary>
        public bool NeedSetRole => this.AvailableRoles?.Count > 1 && (this.isDefaultRole || this.CurrentRole == null);

        public IObservable<bool> ReadyObservable { get; }

        /// <summary>
        /// Both role filters (UpdateAvailableRoles and Authenticate) keep only these types, yet
        /// ChangeCurrentRole also handles Parent and Incognito.
        /// </summary>
        public static readonly UserRoleType[] SupportedRoles =
        {
            UserRoleType.Student
        };
        
        private Serilog.ILogger Logger { get; }

        private async Task UpdateAvailableRoles(CancellationToken cancellationToken = default)
        {
            // On failure both AvailableRoles and CurrentRole keep their previous values.
            var rolesResponse = await this.apiHandlerService.TryRequestAsync(ct => this.usersService.GetUserRoles(ct), true, 10, true, cancellationToken);
            if (rolesResponse.IsUnsuccessful())
            {
                return;
            }

            var availableRoles = rolesResponse.Result.Convert().Where(x => SupportedRoles.Contains(x.RoleType)).ToList();
            var rolesEmpty     = availableRoles.IsNullOrEmpty();
            // When a role is already selected and both lists have entries, the server's copy of
            // that role is swapped for the stored CurrentRole at index 0. Example: server [A, B]
            // with current B becomes [B, A], with B being the stored object.
            if (this.AvailableRoles.NotNullAndAny() && !rolesEmpty && !this.CurrentRole.IsDefaultIdModel())
            {
                var toRemove = availableRoles.Where(a => a.Id == this.CurrentRole.Id).ToList();
                if (!toRemove.IsNullOrEmpty())
                {
                    availableRoles.Remove(toRemove);
                    availableRoles.Insert(0, this.CurrentRole);
                }
            }

            this.AvailableRoles = availableRoles;
            // An empty server result also clears the current role, which turns ReadyObservable
            // false.
            if (rolesEmpty)
            {
                this.CurrentRole = null;
            }
        }

        /// <summary>
        /// Backs AuthorizeWithRoleCommand; an id not found in AvailableRoles logs a warning and
        /// yields false without any request.
        /// </summary>
        private Task<bool> ChangeCurrentRoleId(Guid roleId)
        {
            var role = AvailableRoles?.FirstOrDefault(x => x.Id == roleId);
            if (!role.IsDefault()) return this.ChangeCurrentRole(role, CancellationToken.None);
            this.Logger.Warning("Role not found for {RoleId}", roleId);
            return Task.FromResult(false);
        }

        /// <summary>
        /// Incognito is set with no network call. Other roles get a role token and then a profile,
        /// and that profile object becomes CurrentRole. Role types other than Student, Parent and
        /// Incognito throw, after the new token has already been stored.
        /// </summary>
        private async Task<bool> ChangeCurrentRole(UserOrganizationRole role, CancellationToken cancellationToken, bool isDefaultRole = false)
        {
            if (role.RoleType == UserRoleType.Incognito)
            {
                this.CurrentRole = role;
                this.Logger.Information("Authorized with Incognito role");
                return true;
            }

            var tokenResponse = await this.apiHandlerService.TryRequestAsync(ct => this.authService.GetRoleToken(role.Id, role.RoleType, ct), true, 10, false, cancellationToken);
            if (tokenResponse.IsSuccessful)
            {
                var token = TokenInfo.Create(tokenResponse.Result.Token);
                // An empty token returns false before the stored token is replaced.
                if (token.IsDefault())
                {
                    return false;
                }

                // The role token is stored before the profile request, so that request runs under
                // the new role. An auto-chosen role is marked before it is set: Home reads
                // NeedSetRole as soon as the role is set.
                this.tokenProvider.AuthorizationToken = token;
                this.isDefaultRole = isDefaultRole;
                if (role.RoleType == UserRoleType.Student)
                {
                    var user = await this.apiHandlerService.TryRequestAsync(ct => this.usersService.GetStudent(ct), true, 10, true, cancellationToken);
                    if (user.IsSuccessful)
                    {
                        user.Result.RoleType       = UserRoleType.Student;
                        // ReSharper disable once RedundantCast
                        user.Result.OrganizationId = (Guid)(user.Result.Organization?.Id ?? Guid.Empty);
                        this.CurrentRole           = user.Result;
                        return true;
                    }

                    // On a failed profile request the new role token stays stored, CurrentRole is
                    // unchanged and the method returns false.
                    user.LogErrors();
                }
                else if(role.RoleType == UserRoleType.Parent)
                {
                    var parent = await this.apiHandlerService.TryRequestAsync(ct => this.usersService.GetParent(ct), true, 10, true, cancellationToken);
                    if (parent.IsSuccessful)
                    {
                        parent.Result.RoleType = UserRoleType.Parent;
                        this.CurrentRole       = parent.Result;
                        return true;
                    }

                    parent.LogErrors();
                }
                else
                {
                    throw new NotSupportedException("Not supported role type");
                }
                return false;
            }

            tokenResponse.LogErrors();

            return false;
        }

        /// <summary>
        /// Returns null on success, the server's error code on a failed request, or
        /// ClientProcessingError for an empty token or any exception. It does not load the user;
        /// Synchronize does that.
        /// </summary>
        private async Task<ErrorCodes?> Authenticate(string phone, string code)
        {
            try
            {
                this.Logger.Information("Try validate code with {phone}", phone);

                var response = await this.apiHandlerService.TryRequestAsync(ct => this.authService.ValidateCode(phone, code));
                if (response.IsUnsuccessful())
                {
                    return response.Error?.Code;
                }

                var token = TokenInfo.Create(response.Result.Token);
                if (token.IsDefault())
                {
                    return ErrorCodes.ClientProcessingError;
                }

                this.tokenProvider.AuthorizationToken = token;
                // The token is stored before the roles are set, so IsAuthenticatedObservable is
                // already true when canCommand sees the new roles.
                this.AvailableRoles                   = response.Result.AvailableRoles
                                                                       .Convert()
                                                                       .VerifyAndCollectToCollection(x => SupportedRoles.Contains(x.RoleType), false)
                                                                       .ToList();
            }
            catch (Exception e)
            {
                LoggerEx.Error(this.Logger, e, nameof(this.Authenticate));
                return ErrorCodes.ClientProcessingError;
            }

            // null means success. Exceptions are logged and reported as a client-side error.
            return null;
        }

        /// <summary>
        /// One attempt of Synchronize: user, then roles, then role, each depending on the one
        /// before. Every false return leads to a retry. The checks after each await turn a
        /// cancellation into OperationCanceledException even when the helper returned normally.
        /// </summary>
        private async Task<bool> Authorize(CancellationToken ct)
        {
            await this.LoadUser(ct);
            ct.ThrowIfCancellationRequested();

            if (this.CurrentUser.IsDefaultIdModel())
            {
                return false;
            }

            await this.UpdateAvailableRoles(ct);
            ct.ThrowIfCancellationRequested();

            if (!this.AvailableRoles.NotNullAndHasNotDefault())
            {
                return false;
            }

            // If role not present, then change role
            if (this.CurrentRole.IsDefaultIdModel())
            {
                // The current role is empty, so no reordering took place and the first server role
                // is chosen, marked as picked automatically.
                var firstDefaultRole = this.AvailableRoles.FirstOrDefault();
                if (!firstDefaultRole.IsDefault())
                {
                    await this.ChangeCurrentRole(firstDefaultRole, ct, true);
                }
            }

            // Success is judged by CurrentRole, not by what ChangeCurrentRole returned.
            return !this.CurrentRole.IsDefault();
        }

        private async Task LoadUser(CancellationToken cancellationToken)
        {
            var userResponse = await this.apiHandlerService.TryRequestAsync(ct => this.usersService.GetUser(ct), true, 10, true, cancellationToken);
            if (userResponse.IsUnsuccessful())
            {
                return;
            }

            this.UpdateUser(userResponse.Result);
        }

        /// <summary>
        /// If the refresh fails, the existing token is left in place.
        /// </summary>
        public async Task RefreshAuthorizationToken()
        {
            LoggerEx.Trace(this.Logger, "Refreshing authorization token", nameof(this.RefreshAuthorizationToken));
            var refreshResponse = await this.apiHandlerService.TryRequestAsync(ct => this.authService.RefreshRoleToken()).ConfigureAwait(false);
            if (refreshResponse.IsSuccessful)
            {
                var token = TokenInfo.Create(refreshResponse.Result.Token);
                this.tokenProvider.AuthorizationToken = token;
            }
        }

        /// <summary>
        /// Clears user, roles and role; this resets ReadyObservable and the command's role
        /// condition. The token itself is not touched here.
        /// </summary>
        public void ProcessUnauthorized()
        {
            this.CurrentRole      = null;
            this.AvailableRoles   = null;
            this.CurrentUser      = null;
        }

        public void UpdateUser(User user)
        {
            // Sets the user only when it differs by Equals; with no current user any value is
            // assigned.
            if (!(this.CurrentUser?.Equals(user) ?? false))
            {
                this.CurrentUser = user;
            }
        }


        public IObservable<bool> IsAuthenticatedObservable { get; }
        public IObservable<bool> IsBusyObservable { get; }

        public ReactiveCommand<Guid, bool> AuthorizeWithRoleCommand { get; }
        public ReactiveCommand<(string, string), ErrorCodes?> AuthenticateCommand { get; }
        

        /// <summary>
        /// A token in the Invalid state throws, and the general catch logs that and returns false.
        /// Otherwise Authorize is retried every SyncRepeatDelay until it succeeds, the token is
        /// cancelled or an exception escapes.
        /// </summary>
        public async Task<bool> Synchronize(CancellationToken ct)
        {
            try
            {
                if (this.tokenProvider.AuthorizationToken.State() == TokenState.Invalid)
                {
                    throw new InvalidOperationException("Synchronization called by non authenticated user");
                }

                while (true)
                {
                    ct.ThrowIfCancellationRequested();

                    this.Logger.Information("Synchronization attempt");
                    if (await this.Authorize(ct))
                    {
                        this.Logger.Information("Synchronization finished success");
                        return true;
                    }

                    await Task.Delay(Constants.SyncRepeatDelay, ct);
                }
            }
            catch (OperationCanceledException)
            {
                this.Logger.Information("Synchronization cancelled");
            }
            catch (Exception e)
            {
                LoggerEx.Error(this.Logger, e, nameof(this.Synchronize));
            }

            return false;
        }
    }
}
