/*
 * Backs the settings screen. It offers commands to open the profile editor, the legal pages and
 * two sub-screens, and commands to clear cached resources, log out, share logs and open the system
 * app settings. The same instance is pushed as the privacy-and-security view and as the
 * data-and-storage view, so those screens share its state and commands. Clearing the cache and
 * logging out first show a confirmation overlay, and only the first confirmation acts. After a
 * cache clear, startup sync runs again and the shown language name is refreshed. The logs switch
 * is written to preferences through a reactive subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Models;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Common;
using SylaLia.V2.Services;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.Services.PlatformServices;
using Com.OneSignal;
using DryIoc;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;
using Xamarin.Essentials;

namespace SylaLia.V2.ViewModels
{
    public class SettingsVm : BaseVm, IPrivacyAndSecurityVm, IDataAndStorageVm, IUniqueInStack
    {
        private readonly ILocaleService localeService;

        /// <summary>
        /// Both resource sets are enumerated only inside ClearCaches, when a clear actually runs,
        /// not in the constructor.
        /// </summary>
        private readonly IEnumerable<IUserResource> userResources;
        private readonly IEnumerable<IRoleResource> roleResources;
        private readonly IDialogService dialogService;
        private readonly StartupSyncService syncService;

        [Reactive] public string CurrentLanguageName { get; set; }
        [Reactive] public bool IsLogsEnabled { get; set; }

        public SettingsVm(IProfileVm profile,
                          Func<ConfirmOverlayVm> confirmOverlayVmFactory,
                          LazyEnumerable<IUserResource> userResources,
                          LazyEnumerable<IRoleResource> roleResources,
                          IDialogService dialogService,
                          Func<INavigationService> navigationServiceFactory,
                          IPreferencesService preferencesService,
                          Func<ITokenProvider> tokenProviderFactory,
                          Func<Services.OverlayPresenter.IOverlayPresenter> overlayPresenterFactory,
                          ILocaleService localeService,
                          StartupSyncService syncService,
                          ISystemNavigationService systemNavigationService)
        {
            // This is read before the subscription below exists, so that subscription's first
            // emission writes the stored value back unchanged rather than overwriting it.
            IsLogsEnabled = preferencesService.LogsEnabled;
            this.userResources = userResources;
            this.roleResources = roleResources;
            this.dialogService = dialogService;
            this.syncService = syncService;

            // Every change of the switch, including this initial emission, is written to
            // preferences.
            this.WhenAnyValue(vm => vm.IsLogsEnabled)
                .Subscribe(x => preferencesService.LogsEnabled = x);

            Profile = profile;
            // The locale service has to be stored before SetLanguageName runs, because that method
            // reads this field.
            this.localeService = localeService;
            SetLanguageName();

            // The navigation service is resolved from the factory each time the command executes,
            // not at construction.
            NavigateToProfileView = ReactiveCommand.CreateFromTask(() =>
                (Task) navigationServiceFactory().Navigate<EditProfileVm>(NavigationRequest<EditProfileVm>.Push()));

            // Pushes this same instance as the sub-screen's view model, so commands on that page
            // act on the settings state directly.
            NavigateToPrivacyAndSecurityViewCommand = ReactiveCommand.CreateFromTask(() =>
                (Task) NavigationService.Navigate<IPrivacyAndSecurityVm>(NavigationRequest<IPrivacyAndSecurityVm>
                    .Push(() => Task.FromResult((IPrivacyAndSecurityVm) this))));

            NavigateToDataAndStorageViewCommand = ReactiveCommand.CreateFromTask(() =>
                (Task) NavigationService.Navigate<IDataAndStorageVm>(NavigationRequest<IDataAndStorageVm>
                    .Push(() => Task.FromResult((IDataAndStorageVm)this))));

            // Opens the legal page for the given path on the main thread. The command is always
            // executable and delivers its result on the main thread.
            NavigateToLegalCommand = ReactiveCommand.CreateFromObservable((string path) => Observable
                                                                              .FromAsync(async () =>
                                                                              {
                                                                                  await LegalHelper.GoToLegal(
                                                                                      path);
                                                                              })
                                                                              .SubscribeOn(RxApp
                                                                                .MainThreadScheduler),
                                                                          Observable.Return(true),
                                                                          RxApp.MainThreadScheduler);

            // Kept private because it runs only from the confirmation overlay below, never
            // straight from the view.
            ClearCacheCommand = ReactiveCommand.CreateFromTask(ClearCaches);

            ConfirmClearCacheCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await overlayPresenterFactory()
                .Show(() =>
                {
                    var vm = confirmOverlayVmFactory();
                    vm.Title = Localize.WantToClearCache;

                    // Take(1) lets only the first confirmation act, so a repeated tap cannot start
                    // a second clear.
                    vm.ConfirmCommand
                      .Take(1)
                      .Subscribe(async _ =>
                      {
                          // The order matters: caches are wiped and sync is retried first, then
                          // the locale is reapplied and CurrentLanguageName is recomputed from the
                          // resulting AppCulture.
                          await ClearCacheCommand.Execute();

                          await localeService.PlatformChangeLocale();
                          SetLanguageName();
                      });

                    return Task.FromResult(vm);
                });
            });

            // Passing null as canExecute leaves the command always enabled. The overlay is built
            // and shown on the main thread.
            ConfirmLogoutCommand = ReactiveCommand.CreateFromObservable(() => Observable
                                                                            .FromAsync(async () =>
                                                                            {
                                                                                await overlayPresenterFactory()
                                                                                  .Show(() =>
                                                                                  {
                                                                                       var vm =
                                                                                          confirmOverlayVmFactory();
                                                                                      vm.Title = Localize
                                                                                        .WantToLogout;

                                                                                      // Only the first confirmation hands logout to the
                                                                                      // token provider's unauthorized flow. If the user
                                                                                      // never confirms, nothing happens.
                                                                                      vm.ConfirmCommand
                                                                                        .Take(1)
                                                                                        .Subscribe(_ =>
                                                                                             tokenProviderFactory()
                                                                                              .ProcessUnauthorized());

                                                                                      return Task.FromResult(vm);
                                                                                  });
                                                                            }, RxApp.MainThreadScheduler)
                                                                            .SubscribeOn(
                                                                                 RxApp.MainThreadScheduler),
                                                                        null, RxApp.MainThreadScheduler);

            // Shares the collected logs as a zip through LogService.
            ShareLogsCommand = ReactiveCommand.CreateFromObservable(() => Observable
                                                                          .FromAsync(LogService.ShareZipLog));

            // Runs on the task pool.
            OpenSettingsCommand = ReactiveCommand.CreateFromObservable(() => Observable
                                                  .FromAsync(async () =>
                                                   {
                                                        systemNavigationService.NavigateToAppSettings();
                                                   }, RxApp.TaskpoolScheduler)
                                                  .SubscribeOn(RxApp.TaskpoolScheduler));
        }

        /// <summary>
        /// Wipes every user and role resource that supports clearing, all at once, then reruns
        /// startup sync and reports the total. Each Wipe yields a count: with counts 3 and 0, the
        /// alert shows the localized success text followed by ": 3". With no clearable resources,
        /// WhenAll yields an empty array, the sum is 0 and the nothing-to-delete text is shown.
        /// </summary>
        private async Task ClearCaches()
        {
            var deleted = await Task
                              .WhenAll(userResources.OfType<IClearableResource>()
                                                    .Concat(roleResources.OfType<IClearableResource>())
                                                    .Select(x => x.Wipe()));

            // The retry starts only after every wipe has finished, so sync works from the cleared
            // state before the result is shown.
            await syncService.RequestRetryCommand.Execute();

            var deletedSum = deleted.Sum();

            // Missing localized strings fall back to empty text for the title and for the
            // nothing-to-delete message.
            var title = Localize.ClearCache ?? "";
            var msg = (deletedSum > 0)
                          ? $"{Localize.SuccessfullyDropped}: {deletedSum}"
                          : Localize.NothingToDelete ?? "";

            await dialogService.DisplayAlert(msg, title, Localize.Ok, "");
        }

        public IProfileVm Profile { get; }

        public ReactiveCommand<Unit, Unit> NavigateToProfileView { get; }
        public ReactiveCommand<Unit, Unit> NavigateToPrivacyAndSecurityViewCommand { get; }
        public ReactiveCommand<Unit, Unit> NavigateToDataAndStorageViewCommand { get; }
        
        public ReactiveCommand<string, Unit> NavigateToLegalCommand { get; }
        
        public ReactiveCommand<Unit, Unit> ConfirmClearCacheCommand { get; }
        private ReactiveCommand<Unit, Unit> ClearCacheCommand { get; }

        public ReactiveCommand<Unit, Unit> ConfirmLogoutCommand { get; }
        
        public ReactiveCommand<Unit, Unit> ShareLogsCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenSettingsCommand { get; }
        
        /// <summary>
        /// Version and build fall back to empty strings, so bindings never receive null.
        /// </summary>
        public string Version => AppInfo.VersionString ?? "";

        public string BuildNumber => AppInfo.BuildString ?? "";

        /// <summary>
        /// Yields null when no AppCulture is set. Otherwise it gives the culture's native name with
        /// its first character uppercased.
        /// </summary>
        private void SetLanguageName() => CurrentLanguageName = localeService.AppCulture?.NativeName.ToUpperFirstChar();
    }
}
