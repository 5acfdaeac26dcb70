/*
 * Keeps the activity passed to Init in a static field, replacing it on each call.
 */
using Android.App;
using Android.OS;

namespace SylaLia.Plugin.Lottie
{
    public static class Platform
    {
        static Activity currentActivity;

        public static void Init(Activity activity, Bundle bundle)
        {
            currentActivity = activity;
        }
    }
}
