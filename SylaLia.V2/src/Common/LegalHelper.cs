/*
 * Opens a page on the school site in the device's handler, or in the external browser if no
 * handler can open it. Calls made while an earlier call is still running are dropped. On Android a
 * loading dialog stays up for the whole call and the path is rewritten. Errors are logged, not
 * thrown.
 */
using System.Threading.Tasks;
using SylaLia.V2.Services.PlatformServices;
using Serilog;
using Xamarin.Essentials;

namespace SylaLia.V2.Common
{
    public static class LegalHelper
    {
        private static readonly ILoadingDialog loadingDialog = CompositionRoot.Resolve<ILoadingDialog>();
        private const string campusSiteHostName = "school-site.example";

        private static bool isNavigating;

        public static async Task GoToLegal(string path)
        {
            // Outside the try, so an ignored call leaves the running navigation's flag and dialog alone.
            if (isNavigating)
                return;

            try
            {
                isNavigating = true;

                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    loadingDialog.Show();
                    // Every "privacy" in the path becomes "pp", so "privacy-policy" turns into
                    // "pp-policy".
                    path = path.Replace("privacy", "pp");
                }

                await Task.Delay(250);

                var baseUrl = $"https://{campusSiteHostName}/";

                var url = !string.IsNullOrEmpty(path) ? $"{baseUrl}{path}" : $"{baseUrl}";

                if (await Launcher.CanOpenAsync(url))
                    await Launcher.OpenAsync(url);
                else
                    await Browser.OpenAsync(url, BrowserLaunchMode.External);
            }
            catch (System.Exception ex)
            {
                Log.Logger.Error(ex);
            }
            finally
            {
                // The flag and the dialog stay up for one more second after the launch, so taps
                // during that second are ignored as well.
                await Task.Delay(1000);
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    loadingDialog.Hide();
                }
                isNavigating = false;
            }
        }
    }
}
