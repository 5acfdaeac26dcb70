// Stand-in for Xamarin.Essentials.DeviceInfo and DevicePlatform: this machine's maker, model and OS version; the
// platform is the one EssentialsHost.Platform names (Android, as the start plays the Android head).
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xamarin.Essentials.Host;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string name;

        private DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => string.Equals(name, other.name, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => name?.GetHashCode() ?? 0;

        public override string ToString() => name ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        private static readonly Lazy<string> manufacturer = new Lazy<string>(() => ReadDmi("sys_vendor"));
        private static readonly Lazy<string> model = new Lazy<string>(() => ReadDmi("product_name"));

        public static DevicePlatform Platform => EssentialsHost.Platform;

        public static string Manufacturer => manufacturer.Value;

        public static string Model => model.Value;

        public static Version Version => Environment.OSVersion.Version;

        public static string VersionString => Environment.OSVersion.Version.ToString();

        /// <summary>
        /// The machine's firmware names its maker and model; without them, the OS and the processor are named.
        /// </summary>
        private static string ReadDmi(string entry)
        {
            try
            {
                var path = Path.Combine("/sys/devices/virtual/dmi/id", entry);
                if (File.Exists(path))
                {
                    var text = File.ReadAllText(path).Trim();
                    if (!string.IsNullOrEmpty(text))
                    {
                        return text;
                    }
                }
            }
            catch (Exception)
            {
                // unreadable: fall through to the OS description
            }

            return entry == "sys_vendor"
                ? RuntimeInformation.OSDescription
                : $"{Environment.MachineName} ({RuntimeInformation.OSArchitecture})";
        }
    }
}
