/*
 * View models for a role list item and two overlays. RoleSelectionVm turns the account service's
 * available roles into RoleItemVm entries and marks the current role. It fills in each entry's
 * organization asynchronously. When a selection is applied, it switches roles through the account
 * service and hides the overlay. CalendarOverlayVm publishes the chosen date through its command
 * when the overlay deactivates. Roles are assigned on the main thread, while the membership sync
 * and organization lookups run asynchronously.
 */
using Campus.API.V2.RestClient.DTOs;
using SylaLia.V2.Services;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using static Campus.Common.SharedHelpers.Extensions.IEnumerableEx;
using Campus.Common.SharedHelpers.Resources;
using Campus.Common.SharedHelpers;
using Xamarin.Forms;
using SylaLia.V2.Models.Schedule;
using System.Reactive.Threading.Tasks;

namespace SylaLia.V2.ViewModels
{
    /// <summary>
    /// Bindable entry for one role; IsCurrent and Organization are reactive because both change
    /// after the entry is created and displayed.
    /// </summary>
    public class RoleItemVm : ReactiveObject
    {
        [Reactive]
        public bool IsCurrent { get; set; }

        public UserRoleType RoleType { get; private set; }
        public Guid RoleId { get; private set; }

        [Reactive]
        public Organization? Organization { get; set; }

        public GroupData? Group { get; set; }

        public static RoleItemVm FromRoleInfo(UserOrganizationRole organizationRole)
        {
            // Dispatches on the runtime type so students get their group; parents and any other
            // role get only the role type and id, leaving Group null.
            return organizationRole switch
            {
                Student s => FromRoleInfo(s),
                Parent p => FromRoleInfo(p),
                _ => new RoleItemVm
                {
                    RoleType = organizationRole.RoleType,
                    RoleId = organizationRole.Id
                }
            };
        }

        public static RoleItemVm FromRoleInfo(Student role)
        {
            // Only the first group is kept; a null or empty Groups list leaves Group null.
            return new RoleItemVm
            {
                RoleType = role.RoleType,
                RoleId = role.Id,
                Group = role.Groups?.FirstOrDefault()
            };
        }

        public static RoleItemVm FromRoleInfo(Parent role)
        {
            return new RoleItemVm
            {
                RoleType = role.RoleType,
                RoleId = role.Id
            };
        }

        public override string ToString()
        {
            return $"{nameof(RoleId)}: {RoleId}; {nameof(Organization)}: {Organization?.Name}; {nameof(RoleType)}: {RoleType}";
        }
    }

    public class RoleSelectionVm : BaseOverlayVm
    {
        /// <summary>
        /// Starts with a match-everything predicate, and BehaviorSubject replays the latest
        /// predicate, so a subscriber gets a filter before any query is typed.
        /// </summary>
        private readonly ISubject<Func<string, bool>> filterSubject = new BehaviorSubject<Func<string, bool>>(x => true);
        private readonly IAccountService accountService;
        private readonly ICachedItemsProvider<Guid, Organization> organizationCache;

        public RoleSelectionVm(IAccountService accountService, ICachedItemsProvider<Guid, Organization> organizationCache)
        {
            SearchQuery = string.Empty;
            // The activation block runs after construction, so ApplySelectionCommand is already
            // assigned when HideWith reads it; the sync is repeated on each activation.
            this.WhenActivated(
                d =>
                {
                    async Task<bool> SynchronizeAccountMemberships()
                    {
                        // The token is cancelled after three seconds, and the token source is
                        // disposed once the awaited call finishes.
                        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(3));
                        return await accountService.Synchronize(cts.Token);
                    }

                    // Runs on the task pool; errors are logged rather than thrown, and this
                    // subscription is not added to d.
                    Observable.FromAsync(
                            SynchronizeAccountMemberships,
                            RxApp.TaskpoolScheduler)
                        .SubscribeWithErrorLogging();

                    // Hides the overlay when ApplySelectionCommand is invoked, for as long as the
                    // view stays active.
                    this.HideWith(
                            ApplySelectionCommand
                                .Invoked())
                        .DisposeWith(d);
                });
            this.accountService = accountService;
            this.organizationCache = organizationCache;

            ApplySelectionCommand = ReactiveCommand.CreateFromTask<RoleItemVm>(ApplySelection);

            ClearQueryCommand = ReactiveCommand.Create(() => { SearchQuery = string.Empty; });

            // Throttled so a new filter predicate is pushed only after typing pauses for
            // Constants.InputThrottle.
            this.WhenAnyValue(x => x.SearchQuery)
                .Throttle(Constants.InputThrottle)
                .Subscribe(Search);

            // Empty role lists are dropped, so Roles keeps its previous value; assignment happens
            // on the main thread because the view binds to Roles.
            accountService.AvailableRolesObservable
                .Where(x => !x.IsNullOrEmpty())
                .Select(TransformAndSetOrganizations)
                .Do(x => Logger.Debug("ROLES: {Roles}", x?.Count))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(roles => Roles = roles);
        }

        /// <summary>
        /// Builds one entry per role; each organization lookup starts at once and sets Organization
        /// when it completes, so entries can appear without an organization at first.
        /// </summary>
        private IList<RoleItemVm> TransformAndSetOrganizations(IList<UserOrganizationRole> roles)
        {
            return roles.Select(x =>
                    {
                        var vm = RoleItemVm.FromRoleInfo(x);
                        Observable.FromAsync(async () => await organizationCache.GetByKeyAsync(x.OrganizationId))
                            .Subscribe(org => vm.Organization = org);
                        // With no current role, no entry is flagged.
                        if (accountService.CurrentRole?.Id == vm.RoleId)
                            vm.IsCurrent = true;
                        return vm;
                    })
                .ToList();
        }

        /// <summary>
        /// Returns early for a null or already-current role, so no re-authorization happens. Flags
        /// change only after a successful switch, and entries are compared by reference so only the
        /// selected entry stays current.
        /// </summary>
        private async Task ApplySelection(RoleItemVm selectedRole)
        {
            if (selectedRole == null || selectedRole.RoleId == accountService.CurrentRole?.Id)
                return;

            var success = await accountService.AuthorizeWithRoleCommand.Execute(selectedRole.RoleId);
            Logger.Debug("Authorization change success: {Success}, Role: {Role}", success, selectedRole);
            if (!success)
                return;

            foreach (var role in Roles)
                role.IsCurrent = role == selectedRole;
        }

        /// <summary>
        /// An empty query matches every name; otherwise a name matches if it contains the query,
        /// using case-sensitive ordinal comparison.
        /// </summary>
        private void Search(string query) => filterSubject.OnNext(name => string.IsNullOrEmpty(query) || name.Contains(query));
        [Reactive]
        public string SearchQuery { get; set; }

        [Reactive]
        public IEnumerable<RoleItemVm> Roles { get; private set; }

        public ReactiveCommand<RoleItemVm, Unit> ApplySelectionCommand { get; }
        public ReactiveCommand<Unit, Unit> ClearQueryCommand { get; }
    }

    public class CalendarOverlayVm : BaseOverlayVm, ICalendarVm
    {
        public CalendarOverlayVm()
        {
            // Returns the current SelectedDate, which may be null.
            SelectDateCommand = ReactiveCommand.Create(() => SelectedDate);

            this.WhenActivated(
                d =>
                {
                    // This disposable runs when the overlay deactivates, so executing the command
                    // there publishes the final SelectedDate to the command's subscribers.
                    d.Add(Disposable.Create(() =>
                    {
                        SelectDateCommand.Execute().Subscribe();
                    }));
                });
        }

        public ReactiveCommand<Unit, DateTime?> SelectDateCommand { get; }

        [Reactive]
        public DateTime? SelectedDate { get; set; }
    }
}
