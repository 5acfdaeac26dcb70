/*
 * Keeps a profile view model in step with the account service. The current user and the current
 * role are each applied through an overload of ValidateWith as they change, starting from the
 * current values. Roles are applied only once the organization cache has reported ready, and each
 * role's organization is looked up asynchronously and merged in later. FullName and HasPhoto are
 * derived from the reactive name and avatar properties.
 */
#region Usings

using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Services;
using SylaLia.V2.ViewModels.Profile;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

#endregion

namespace SylaLia.V2.ViewModels.Profile
{
    public class ProfileVm : BaseVm, IProfileVm, IProfilePhoto, IProfileServiceData
    {
        public ProfileVm(IAccountService accountService, ICachedItemsProvider<Guid, Organization> organizationCache)
        {
            this.accountService = accountService;
            this.organizationCache = organizationCache;

            // StartWith feeds in the current user immediately, so the fields are filled at
            // construction; default users are filtered out and never overwrite the fields.
            accountService.CurrentUserObservable.StartWith(accountService.CurrentUser)
                .Do(a => Logger.Information("User changed: {User}", User?.GetFullName()))
                .Where(x => !x.IsDefault())
                .Subscribe(ValidateWith);

            // CombineLatest emits only after both role and cache readiness have produced a value,
            // then again on each change of either. While the cache is not ready the result is
            // null: role R with ready false yields null, and a later true yields R.
            accountService.CurrentRoleObservable.StartWith(accountService.CurrentRole)
                .Do(x => Logger.Debug("ROLE IS ASSIGNED: {Assigned}", !x.IsDefault()))
                .CombineLatest(organizationCache.ReadyObservable.Do(x => Logger.Debug("ORGCACHE IS READY: {State}", x)),
                    (role, cacheReady) =>
                    {
                        if (!cacheReady)
                            return null;

                        return role;
                    })
                .Where(x => !x.IsDefault())
                .Select(TransformAndSetOrganization)
                .Subscribe(ValidateWith);

            // Joins the names with one space and collapses any run of two or more whitespace
            // characters, so "Ann " and "Lee" give "Ann Lee". The result is not trimmed, so a null
            // LastName leaves a trailing space.
            this.WhenAnyValue(p1 => p1.FirstName, p2 => p2.LastName)
                .Select(t =>
                {
                    return Regex.Replace(t.Item1 + " " + t.Item2, @"\s\s+", " ");
                })
                .ToPropertyEx(this, x => x.FullName);

            // HasPhoto is true whenever Avatar is not a default value.
            this.WhenAnyValue(p => p.Avatar)
                .Select(x => !x.IsDefault())
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, x => x.HasPhoto);
        }

        private void ValidateWith(User user)
        {
            User = user;
            UserId = user.Id;
            FirstName = user.FirstName;
            LastName = user.LastName;
            Email = user.Email;
            PhoneNumber = user.Phone;
            Avatar = user.Avatar;
        }

        /// <summary>
        /// School fields change only when Organization is set, so the previous school stays shown
        /// until the lookup completes; ChosenClass becomes null when the role has no group.
        /// </summary>
        private void ValidateWith(RoleItemVm role)
        {
            RoleId = role.RoleId;
            RoleType = role.RoleType;

            if (role.Organization != null)
            {
                OrganizationId = role.Organization.Id;
                ChosenSchool = role.Organization.Name;
            }

            ChosenClass = role.Group?.Name;
        }

        /// <summary>
        /// The organization lookup runs asynchronously and is attached to the returned vm later, so
        /// ValidateWith often sees Organization still null; the role is validated again when the
        /// organization arrives, if it is still the current role, so the school fields are refreshed.
        /// </summary>
        private RoleItemVm TransformAndSetOrganization(UserOrganizationRole organizationRole)
        {
            var vm = RoleItemVm.FromRoleInfo(organizationRole);

            // FromAsync starts the lookup as soon as it is subscribed here, before the vm is
            // returned and applied.
            Observable.FromAsync(() => organizationCache.GetByKeyAsync(organizationRole.OrganizationId))
                .Subscribe(org => { vm.Organization = org; if (RoleId == vm.RoleId) ValidateWith(vm); });

            return vm;
        }

        #region Service data

        public Guid UserId { get; private set; }

        /// <summary>
        /// Publicly settable, and compared against in the organization callback of
        /// TransformAndSetOrganization.
        /// </summary>
        public Guid RoleId { get; set; }

        public UserRoleType RoleType { get; private set; }

        public Guid OrganizationId { get; private set; }

        #endregion

        #region Model

        [ObservableAsProperty]
        public string FullName { get; }

        [Reactive]
        public string FirstName { get; set; }

        [Reactive]
        public string LastName { get; set; }

        [Reactive]
        public string Email { get; set; }

        [Reactive]
        public string PhoneNumber { get; set; }

        [Reactive]
        public User User { get; private set; }

        /// <summary>
        /// Passes the user to the account service; no local field is changed here.
        /// </summary>
        public void Update(User user)
        {
            accountService.UpdateUser(user);
        }

        [Reactive]
        public string ChosenSchool { get; private set; }

        [Reactive]
        public string ChosenClass { get; private set; }

        public GroupData Group { get; private set; }

        [Reactive]
        public string Photo { get; private set; }

        [Reactive]
        public ExtendedFileInfo Avatar { get; private set; }

        [ObservableAsProperty]
        public bool HasPhoto { get; }

        #endregion

        #region Commands

        public ReactiveCommand<Unit, Unit> SaveChangesCommand { get; }

        public ReactiveCommand<Unit, Unit> ChangeUserPictureCommand { get; }

        #endregion

        #region Internal Fields

        private readonly ICachedItemsProvider<Guid, Organization> organizationCache;

        private readonly IAccountService accountService;

        #endregion
    }
}
