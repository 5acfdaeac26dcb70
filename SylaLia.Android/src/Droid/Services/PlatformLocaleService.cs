/*
 * Reads and changes the app's locale through Java's Locale and the activity's resource
 * configuration, and checks whether the device can draw a given emoji.
 */
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics;
using Android.OS;
using Java.Util;
using SylaLia.Android;
using SylaLia.V2.Services.PlatformServices;
using Campus.Common.SharedHelpers.Resources;

namespace SylaLia.Droid.Services
{
    public class PlatformLocaleService : IPlatformLocaleService
    {
        public string GetCurrentCultureInfo()
        {
            // Falls back to "en" only when Locale.Default is null.
            return Locale.Default?.ToString() ?? "en";
        }

        public string GetCountryCode()
        {
            return Locale.Default?.Country;
        }

        public void SetCulture(string cultureName)
        {
            // Requires MainActivity.CurrentActivity, so this must run after the activity's
            // OnCreate.
            var activity = MainActivity.CurrentActivity;

            var res = activity.Resources;
            var config = res.Configuration;

            // The culture name goes through LocalizeConst.GetNativeName before the Locale is
            // built.
            var localName = LocalizeConst.GetNativeName(cultureName);
            var locale = new Locale(localName);
            Locale.Default = locale;

            // From Android N the configuration is changed with SetLocale and SetLayoutDirection;
            // older versions set the Locale field and apply it with UpdateConfiguration.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                config?.SetLocale(locale);
                config?.SetLayoutDirection(locale);
                activity.CreateConfigurationContext(config);

                if (Locale.Category.Display != null)
                    Locale.SetDefault(Locale.Category.Display, locale);
            }
            else
            {
                if (config == null) return;

                config.Locale = locale;
                res.UpdateConfiguration(config, res.DisplayMetrics);
            }
        }

        public void CheckCulturesOnInfoPlist(IEnumerable<CultureInfo> cultures)
        {

        }

        public bool HasGlyph(string emoji)
        {
            // Paint.HasGlyph exists only from API 23 (M), so older versions report true for any
            // string.
            return (Build.VERSION.SdkInt < BuildVersionCodes.M || new Paint().HasGlyph(emoji));
        }
    }
}
