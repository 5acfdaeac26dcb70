/*
 * Picks and applies the app's UI culture from three supported ones, with English as the fallback.
 * Start reads the platform locale and the saved choice, sets formatting defaults to invariant, and
 * applies the detected culture on iOS or when nothing is saved, otherwise the saved one. SetLocale
 * resolves a name first by exact match and then by language. SetCulture pushes the result into
 * resources, thread defaults, layout direction, the platform and preferences. PlatformChangeLocale
 * lets the user change the culture, through system settings on iOS or an action sheet elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.Services.PlatformServices;
using SylaLia.V2.Views;
using Serilog;
using Xamarin.Essentials;

namespace SylaLia.V2.Services
{
    public class LocaleService : ILocaleService, IGlobalService
    {
        private readonly ILogger _logger = Log.ForContext<LocaleService>();
        private readonly IPlatformLocaleService _platformLocaleService;
        private readonly IPreferencesService _preferencesService;
        private readonly ISystemNavigationService _systemNavigationService;
        private readonly IDialogService _dialogService;
        private readonly CultureInfo _defaultCulture;
        private string _detectedCulture;

        public CultureInfo[] AvailableCultures { get; }

        public CultureInfo AppCulture { get; private set; }

        public LocaleService(
            IPlatformLocaleService platformLocaleService,
            IPreferencesService preferencesService,
            ISystemNavigationService systemNavigationService,
            IDialogService dialogService)
        {
            _platformLocaleService = platformLocaleService;
            _preferencesService = preferencesService;
            _systemNavigationService = systemNavigationService;
            _dialogService = dialogService;
            _defaultCulture = new CultureInfo("en");
            // The default culture is listed first, and it is also the fallback for any name that
            // finds no match.
            AvailableCultures = new[] { _defaultCulture, new CultureInfo("ar-AE"), new CultureInfo("ru-RU") };
        }
        public void Start()
        {
            _detectedCulture = DetectedCulture();
            var savedCultureName = _preferencesService.AppCultureName;
            // The current thread's CurrentCulture is overwritten again by SetCulture below, but
            // DefaultThreadCurrentCulture stays invariant for threads created later.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            // On iOS, or when none is saved yet, the detected culture is used
            var cultureName = DeviceInfo.Platform == DevicePlatform.iOS || string.IsNullOrWhiteSpace(savedCultureName)
                ? _detectedCulture
                : savedCultureName;
            SetLocale(cultureName);
        }
        public async Task PlatformChangeLocale()
        {
            // The dialog and settings calls are made on the main thread.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Will require restart so user will be prompted in iOS
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    _systemNavigationService.NavigateToAppSettings();
                }
                else
                {
                    // Each option calls SetLocale for its culture, so res is true only when the
                    // chosen culture differs from the applied one.
                    bool res = await _dialogService.DisplayActionSheet<bool>(
                        Localize.ChooseLocalization, null, default,
                        AvailableCultures
                            .Select(c =>
                                new KeyValuePair<string, Func<bool>>(c.NativeName, () => SetLocale(c.Name)))
                            .ToArray())
                        .ConfigureAwait(true);
                    if (res)
                        await _dialogService.DisplayAlert(
                                $"The culture has been changed to {AppCulture.DisplayName}, restart the applications to apply the changes",
                                "",
                                Localize.Ok,
                                "");
                    Log.Logger.Debug("Language changed - {0}", res);
                }
            });
        }
        public bool SetLocale(string cultureName) => SetLocale(GetCultureToSet(cultureName));
        public bool SetLocale(CultureInfo culture)
        {
            // A request for the culture that is already applied returns false and changes nothing;
            // the first call, while AppCulture is null, always proceeds.
            if (culture.Name == AppCulture?.Name) return false;
            var prevCulture = AppCulture;
            try
            {
                SetCulture(culture);
            }
            catch(Exception ex)
            {
                _logger.Error(ex);
                SetCulture(_defaultCulture);
            }

            return prevCulture?.Name != AppCulture?.Name;
        }

        /// <summary>
        /// Applies AppCulture to the given thread when the thread's UI culture name differs from
        /// it; a thread that already matches is left unchanged.
        /// </summary>
        public void VerifyUICulture(Thread thread)
        {
            if (thread.CurrentUICulture.Name.Equals(AppCulture.Name))
            {
                return;
            }

            thread.CurrentUICulture = AppCulture;
            thread.CurrentCulture = AppCulture;
        }

        private void SetCulture(CultureInfo culture)
        {
            // A null culture is ignored and leaves every setting as it was.
            if(culture == null) return;
            AppCulture = culture;

            Localize.Culture = culture;
            CultureInfo.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            // Only a right-to-left culture, here the Arabic one, switches the layout direction.
            LayoutEx.IsRightToLeft = culture.TextInfo?.IsRightToLeft == true;
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            _platformLocaleService.SetCulture(culture.Name);
            // The name is saved so that a later Start on platforms other than iOS applies it
            // again.
            _preferencesService.AppCultureName = culture.Name;
        }

        private CultureInfo GetCultureToSet(string cultureName)
        {
            if (string.IsNullOrWhiteSpace(cultureName)) return _defaultCulture;
            return GetAvailableCulture(cultureName) ?? _defaultCulture;
        }

        private CultureInfo GetAvailableCulture(string cultureName)
        {
            // Example: "ru-KZ" has no exact match, but its language "ru" matches ru-RU; "de-DE"
            // matches nothing, so GetCultureToSet falls back to English.
            var twoLetter = LocalizeConst.GetFirstTwoLetter(cultureName);
            return AvailableCultures.FirstOrDefault(c => c.Name == cultureName)
                    ?? AvailableCultures.FirstOrDefault(c => c.TwoLetterISOLanguageName == twoLetter);
        }

        private string DetectedCulture()
        {
            // A platform value such as "ru_RU" becomes "ru-RU"; an empty or blank value falls back
            // to "en".
            var locale = _platformLocaleService.GetCurrentCultureInfo();
            if (!string.IsNullOrWhiteSpace(locale))
            {
                return locale.GetDotNetName();
            }

            return "en";
        }
    }

    public static class LocalizeConst
    {
        /// <summary>
        /// The language part of a culture name, e.g. "uk" for "uk-UA"; null or short names pass as they are.
        /// </summary>
        public static string GetFirstTwoLetter(string cultureName)
            => cultureName == null || cultureName.Length < 2 ? cultureName : cultureName.Substring(0, 2).ToLowerInvariant();

        /// <summary>
        /// A platform locale such as "en_US" written the .NET way, "en-US".
        /// </summary>
        public static string GetDotNetName(this string platformLocale) => platformLocale.Replace('_', '-');
    }
}
