/*
 * Opens the system app-details settings screen for this app's package.
 */
using Android.Content;
using Android.Net;
using SylaLia.Android;
using SylaLia.V2.Services.PlatformServices;

namespace SylaLia.Droid.Services
{
    public class SystemNavigationService : ISystemNavigationService
    {
        public void NavigateToAppSettings()
        {
            var intent = new Intent();
            intent.SetAction("android.settings.APPLICATION_DETAILS_SETTINGS");
            intent.SetData(Uri.Parse("package:" + global::Android.App.Application.Context.PackageName));
            // The settings screen is started as a new task, is not kept in history once left, and
            // is left out of recents.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.NoHistory | ActivityFlags.ExcludeFromRecents);
            // Requires MainActivity.CurrentActivity to be set.
            MainActivity.CurrentActivity.StartActivity(intent);
        }
    }
}
