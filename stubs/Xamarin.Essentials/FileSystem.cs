// Stand-in for Xamarin.Essentials.FileSystem: the app's private folders, under EssentialsHost.DataDirectory.
using Xamarin.Essentials.Host;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory => EssentialsHost.EnsureDirectory("files");

        public static string CacheDirectory => EssentialsHost.EnsureDirectory("cache");
    }
}
