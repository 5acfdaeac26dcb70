/*
 * Collects version, build, device and configuration details as display strings. Version and Build
 * read the running app's info. GetDictionary builds a new label-to-value map on each call,
 * combining device details, a performance rating, the package name, a fixed API host, the
 * production flag and the text of the embedded ci_info.txt resource.
 */
using SylaLia.V2.Views;
using System.Collections.Generic;
using System.Resources;
using Campus.Common.SharedHelpers.Helpers;
using System;
using Xamarin.Essentials;

namespace SylaLia.V2.Common
{
    public static class BuildInfo
    {
        private const string device = "Device";

        private const string app = "App";

        public static string Version => AppInfo.VersionString;

        /// <summary>
        /// Joins the version and the build number, so version 2.1 with build 45 gives "2.1 (45)".
        /// </summary>
        public static string Build => $"{Version} ({AppInfo.BuildString})";

        public static Dictionary<string, string> GetDictionary() =>
            new Dictionary<string, string>
            {
                { $"{device} {nameof(DeviceInfo.Manufacturer)}", DeviceInfo.Manufacturer },
                { $"{device} {nameof(DeviceInfo.Model)}", DeviceInfo.Model },
                { $"{device} {nameof(DeviceInfo.Platform)} and {nameof(DeviceInfo.Version)}", $"{DeviceInfo.Platform} {DeviceInfo.VersionString}" },
                { $"{device} {nameof(PerformanceEx.Performance)}", $"{PerformanceEx.Performance}" },
                { $"{app} {nameof(Build)}", Build },
                { $"{nameof(AppInfo.PackageName)}", AppInfo.PackageName },
                { "ApiHost", "https://api.school-site.example" },
                { $"{nameof(App.IsProdBuild)}", $"{App.IsProdBuild}" },
                { "CI INFO", $"{Environment.NewLine}{EmbeddedResourceProvider.LoadTextFile("ci_info.txt", typeof(BuildInfo))}"}
            };
    }
}
