// Stand-in for Xamarin.Essentials.AppInfo: the name and version of the running app's assembly
// (EssentialsHost.AppAssembly, else the entry assembly).
using System.Reflection;
using Xamarin.Essentials.Host;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        private static Assembly App => EssentialsHost.AppAssembly ?? Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly;

        public static string PackageName => App.GetName().Name;

        /// <summary>The version name, e.g. "1.0.0".</summary>
        public static string VersionString
        {
            get
            {
                var version = App.GetName().Version;
                return version == null ? "1.0.0" : $"{version.Major}.{version.Minor}.{System.Math.Max(version.Build, 0)}";
            }
        }

        /// <summary>The build number: the assembly version's revision.</summary>
        public static string BuildString => System.Math.Max(App.GetName().Version?.Revision ?? 0, 0).ToString();
    }
}
