/*
 * Reads the device performance class once from the resolved IDeviceInfo and caches it as static
 * flags. Init needs the composition root to be ready. IsGeneral holds for any class other than
 * High or Low.
 */
using SylaLia.V2.Services.PlatformServices;

namespace SylaLia.V2.Views
{
    public static class PerformanceEx
    {
        public static DevicePerformance Performance { get; private set; }
        public static bool IsHigh { get; private set; }
        public static bool IsLow { get; private set; }
        public static bool IsGeneral { get; private set; }

        public static void Init()
        {
            Performance = CompositionRoot.Resolve<IDeviceInfo>().GetPerformance();
            IsHigh = Performance == DevicePerformance.High;
            IsLow = Performance == DevicePerformance.Low;
            IsGeneral = !IsHigh && !IsLow;
        }
    }
}
