/*
 * Rates the device as Low, Medium or High performance. The rating uses the OS level, the
 * ActivityManager low-RAM flag, the per-app memory class and the processor count. The collected
 * values are logged before the rating is chosen.
 */
using Android.App;
using Android.Content;
using SylaLia.V2;
using SylaLia.V2.Services.PlatformServices;
using Java.Lang;
using Serilog;
using App = Android.App.Application;
using ActivityManager = Android.App.ActivityManager;

namespace SylaLia.Android.Services
{
    public class PlatformIDeviceInfo : IDeviceInfo
    {
        private Activity Activity => MainActivity.CurrentActivity;

        public DevicePerformance GetPerformance()
        {
            // Anything below API 26 is rated Low without further checks.
            if ((int)global::Android.OS.Build.VERSION.SdkInt < 26)
            {
                return DevicePerformance.Low;
            }

            var activityManager = Activity.GetSystemService(Context.ActivityService) as ActivityManager;
            // If no ActivityManager is available, the device is treated as low-RAM with memory 0,
            // which yields Low.
            bool isLow = activityManager?.IsLowRamDevice ?? true;
            int memory = activityManager?.MemoryClass ?? 0;
            int processors = Runtime.GetRuntime()?.AvailableProcessors() ?? 0;

            LoggerEx.WithTag(Log.Logger, "DevicePerformance").Information($"{nameof(isLow)}: {isLow}  {nameof(memory)}: {memory}   {nameof(processors)}: {processors}");

            // A low-RAM flag or four or fewer cores gives Low, whatever the memory class.
            if (isLow || processors <= 4)
            {
                return DevicePerformance.Low;
            }
            
            // The memory class is in megabytes, and 96 * 4 = 384. For example, 8 cores with class
            // 256 gives Medium, while class 512 gives High.
            if (memory <= 96 * 4)
            {
                return DevicePerformance.Medium;
            }

            return DevicePerformance.High;
        }
    }
}
