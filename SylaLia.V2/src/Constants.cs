using System;
using Campus.Common.SharedHelpers.Helpers;
using Xamarin.Essentials;
using Path = System.IO.Path;

namespace SylaLia.V2
{
    public static class Constants
    {
        public static class Paths
        {
            public static string LogsFolder => Path.Combine(PackageFolder, "logs");
            public static string RecordsFolder => Path.Combine(PackageFolder, "records");

            public static string PackageFolder 
                => DeviceInfo.Platform == DevicePlatform.iOS
                    ? Path.Combine(FileSystem.AppDataDirectory, "Application Support", AppInfo.PackageName)
                    : Path.Combine(FileSystem.AppDataDirectory, AppInfo.PackageName); 
        }

        public static class Url
        {
            public const string ApiHost = "https://api.school-portal.example"; // PROD API
            
            public const string Sentry = "https://<sentry-public-key>@sentry-host.example/7";
        }
        
        public const int ListScrollPageLimit = 20;
        public const double TIME_ENDING_THRESHOLD   = 0.9;
        public const double THRESHOLD_SENSITIVITY   = 0.001;

#if PROD
        public const string OneSignalAppId          = "<onesignal-prod-app-id>"; // PROD OneSignalAppId
#else
        public const string OneSignalAppId          = "<onesignal-dev-app-id>"; // DEV OneSignalAppId
#endif
        
        public static readonly SimpleMeasure DebugBenchmark = new SimpleMeasure("Global benchmark");

        public static readonly bool UseDebugLogLevel = true;
            
        public static readonly TimeSpan InputThrottle      = TimeSpan.FromMilliseconds(800);
        public static readonly TimeSpan SyncRepeatDelay    = TimeSpan.FromMilliseconds(800);
        public static readonly TimeSpan RepeatDelay        = TimeSpan.FromMilliseconds(3*1000);
        public static readonly TimeSpan ClearTokensDelay   = TimeSpan.FromMilliseconds(3*1000);
        public static readonly TimeSpan NavigationRefreshDelay = TimeSpan.FromMilliseconds(500);
        
        public static readonly TimeSpan UNACTUAL_PERIOD    = TimeSpan.FromDays(7) ;
        public static readonly TimeSpan UPCOMING_PERIOD    = TimeSpan.FromSeconds(6*60) ;
        public static readonly TimeSpan CANJOIN_PERIOD     = TimeSpan.FromSeconds(5*60) ;
        
        // Used for Flexible Time Observation
        public static readonly TimeSpan FLEXIBLE_CANJOIN_THRESHOLD_PERIOD = TimeSpan.FromSeconds(30);
        
        public static readonly TimeSpan POLLING_FUTURE_TIMESPAN = TimeSpan.FromDays(30);
        public static readonly TimeSpan POLLING_PAST_TIMESPAN = TimeSpan.FromDays(7);
        public static readonly (TimeSpan past, TimeSpan future) POLLING_TIMERANGE = (POLLING_PAST_TIMESPAN, POLLING_FUTURE_TIMESPAN);

        public static readonly TimeSpan PushShowTime = TimeSpan.FromSeconds(3);
    }
}
