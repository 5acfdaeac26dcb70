// Stand-in for Xamarin.Essentials: the settings that the start (stubs/PhoneHost) or a test gives this machine's
// versions of the phone's device APIs. Not a member of the real package.
using System;
using System.IO;
using System.Reflection;

namespace Xamarin.Essentials.Host
{
    /// <summary>
    /// Where the phone's storage and pickers live on this machine, and what the device reports.
    /// </summary>
    public static class EssentialsHost
    {
        private static readonly object Sync = new object();
        private static string dataDirectory;
        private static string pickerDirectory;
        private static NetworkAccess networkAccess = NetworkAccess.Internet;

        /// <summary>
        /// The app's private data folder: Preferences and SecureStorage files, FileSystem.AppDataDirectory
        /// (files/) and FileSystem.CacheDirectory (cache/) are kept under it. Must be set before first use.
        /// </summary>
        public static string DataDirectory
        {
            get => dataDirectory ?? throw new InvalidOperationException(
                $"{nameof(EssentialsHost)}.{nameof(DataDirectory)} is not set: the start must name the phone's data folder");
            set => dataDirectory = string.IsNullOrWhiteSpace(value) ? null : Path.GetFullPath(value);
        }

        /// <summary>
        /// The folder that FilePicker, MediaPicker (and NativeMedia's gallery) choose from: the first file in name
        /// order whose type matches the request is the user's pick; none matching means the user cancelled.
        /// </summary>
        public static string PickerDirectory
        {
            get => pickerDirectory;
            set => pickerDirectory = string.IsNullOrWhiteSpace(value) ? null : Path.GetFullPath(value);
        }

        /// <summary>
        /// The platform that DeviceInfo.Platform reports. The start plays the Android head, so Android by default.
        /// </summary>
        public static DevicePlatform Platform { get; set; } = DevicePlatform.Android;

        /// <summary>
        /// The app whose name and version AppInfo reports; the entry assembly unless set.
        /// </summary>
        public static Assembly AppAssembly { get; set; }

        /// <summary>
        /// The screen that DeviceDisplay reports. This machine has no screen of its own, so a phone's portrait
        /// screen (1080 x 2340 px at density 2.75, i.e. about 393 x 851 units) unless the start sets another.
        /// </summary>
        public static DisplayInfo Display { get; set; } = new DisplayInfo(1080, 2340, 2.75);

        /// <summary>
        /// Where Launcher, Browser and Share print what they were asked to open or share.
        /// </summary>
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>
        /// The network state that Connectivity reports; setting another value raises Connectivity.ConnectivityChanged.
        /// </summary>
        public static NetworkAccess NetworkAccess
        {
            get => networkAccess;
            set
            {
                bool changed;
                lock (Sync)
                {
                    changed = networkAccess != value;
                    networkAccess = value;
                }

                if (changed)
                {
                    Connectivity.RaiseChanged(value);
                }
            }
        }

        internal static void Print(string line)
        {
            var output = Output ?? Console.Out;
            lock (Sync)
            {
                output.WriteLine(line);
                output.Flush();
            }
        }

        internal static string EnsureDirectory(params string[] parts)
        {
            var path = Path.Combine(DataDirectory, Path.Combine(parts));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
