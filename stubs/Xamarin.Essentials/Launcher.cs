// Stand-in for Xamarin.Essentials.Launcher, Browser and Share: this machine has no other apps to hand a link or a
// file to, so each prints what it was asked to open or share (EssentialsHost.Output).
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials.Host;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>An absolute URI with a scheme can be opened.</summary>
        public static Task<bool> CanOpenAsync(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentNullException(nameof(uri));
            }

            // Any absolute URI with a scheme gives true here, unlike Xamarin.Essentials, which
            // asks whether an installed app handles the scheme.
            return Task.FromResult(Uri.TryCreate(uri, UriKind.Absolute, out var parsed) && !string.IsNullOrEmpty(parsed.Scheme));
        }

        public static Task OpenAsync(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentNullException(nameof(uri));
            }

            // Only prints the URI; Xamarin.Essentials hands it to another app.
            EssentialsHost.Print($"[launcher] open {new Uri(uri, UriKind.Absolute)}");
            return Task.CompletedTask;
        }

        public static Task<bool> TryOpenAsync(Uri uri)
        {
            if (uri == null || !uri.IsAbsoluteUri)
            {
                return Task.FromResult(false);
            }

            // True for any absolute URI, where Xamarin.Essentials gives false when no app can open
            // it.
            EssentialsHost.Print($"[launcher] open {uri}");
            return Task.FromResult(true);
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1,
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentNullException(nameof(uri));
            }

            EssentialsHost.Print($"[browser] open {new Uri(uri, UriKind.Absolute)} ({launchMode})");
            return Task.CompletedTask;
        }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            if (string.IsNullOrWhiteSpace(fullPath))
            {
                throw new ArgumentNullException(nameof(fullPath));
            }

            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public ShareFileRequest(ShareFile file)
        {
            File = file;
        }

        public ShareFile File { get; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            if (request?.File == null)
            {
                throw new ArgumentException("No file to share", nameof(request));
            }

            var info = new FileInfo(request.File.FullPath);
            if (!info.Exists)
            {
                throw new FileNotFoundException("The file to share does not exist", info.FullName);
            }

            EssentialsHost.Print($"[share] file {info.FullName} ({info.Length} bytes)");
            return Task.CompletedTask;
        }
    }
}
