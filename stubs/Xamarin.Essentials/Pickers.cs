// Stand-in for Xamarin.Essentials.FilePicker, MediaPicker, PickOptions, FilePickerFileType and FileResult: the user's
// choice is the first file (in name order) in EssentialsHost.PickerDirectory whose type the request accepts; it is
// copied into the cache folder, as the phone hands the app a copy, and no match means the user cancelled (null).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials.Host;

namespace Xamarin.Essentials
{
    public class FilePickerFileType
    {
        private readonly IDictionary<DevicePlatform, IEnumerable<string>> fileTypes;

        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes)
        {
            this.fileTypes = fileTypes ?? throw new ArgumentNullException(nameof(fileTypes));
        }

        public static FilePickerFileType Pdf { get; } = Of("com.adobe.pdf", "application/pdf");

        public static FilePickerFileType Jpeg { get; } = Of("public.jpeg", "image/jpeg");

        public static FilePickerFileType Png { get; } = Of("public.png", "image/png");

        /// <summary>The types named for the current platform (empty when it names none).</summary>
        public IEnumerable<string> Value
            => fileTypes.TryGetValue(DeviceInfo.Platform, out var types) && types != null ? types : Enumerable.Empty<string>();

        private static FilePickerFileType Of(string iosType, string androidType)
            => new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>>
            {
                { DevicePlatform.iOS, new[] { iosType } },
                { DevicePlatform.Android, new[] { androidType } },
            });
    }

    public class PickOptions
    {
        public FilePickerFileType FileTypes { get; set; }
    }

    public class FileResult
    {
        internal FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
            ContentType = HostFiles.ContentTypeOf(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; }

        public string ContentType { get; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class FilePicker
    {
        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            var accepted = options?.FileTypes?.Value?.ToArray() ?? Array.Empty<string>();
            var picked = HostFiles.PickFromFolder("file picker", type => HostFiles.Accepts(accepted, type));
            return Task.FromResult(picked == null ? null : new FileResult(picked));
        }
    }

    public static class MediaPicker
    {
        public static Task<FileResult> PickPhotoAsync()
        {
            var picked = HostFiles.PickFromFolder("photo picker", HostFiles.IsImage);
            return Task.FromResult(picked == null ? null : new FileResult(picked));
        }

        /// <summary>This machine's camera app "sees" the first picture of the picker folder.</summary>
        public static Task<FileResult> CapturePhotoAsync()
        {
            var picked = HostFiles.PickFromFolder("camera", HostFiles.IsImage);
            return Task.FromResult(picked == null ? null : new FileResult(picked));
        }
    }
}

namespace Xamarin.Essentials.Host
{
    /// <summary>
    /// The picker folder and the file types it knows, shared with the NativeMedia stand-in.
    /// </summary>
    public static class HostFiles
    {
        private static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".pdf", "application/pdf" },
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".png", "image/png" },
            { ".gif", "image/gif" },
            { ".bmp", "image/bmp" },
            { ".webp", "image/webp" },
            { ".heic", "image/heic" },
            { ".doc", "application/msword" },
            { ".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { ".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
            { ".txt", "text/plain" },
            { ".zip", "application/zip" },
            { ".json", "application/json" },
            { ".mp3", "audio/mpeg" },
            { ".m4a", "audio/mp4" },
            { ".wav", "audio/wav" },
            { ".mp4", "video/mp4" },
            { ".mov", "video/quicktime" },
        };

        /// <summary>The iOS type identifiers that the app names, as MIME types.</summary>
        private static readonly Dictionary<string, string> TypeIdentifiers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "com.adobe.pdf", "application/pdf" },
            { "public.jpeg", "image/jpeg" },
            { "public.png", "image/png" },
            { "public.image", "image/*" },
            { "org.openxmlformats.wordprocessingml.document", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
        };

        public static string ContentTypeOf(string path)
            => ContentTypes.TryGetValue(Path.GetExtension(path) ?? string.Empty, out var type) ? type : "application/octet-stream";

        public static bool IsImage(string contentType) => contentType.StartsWith("image/", StringComparison.OrdinalIgnoreCase);

        public static bool IsVideo(string contentType) => contentType.StartsWith("video/", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Whether a file of the content type is among the accepted types: MIME types (with "type/*"), file
        /// extensions or the iOS identifiers above; no accepted types means any file.
        /// </summary>
        public static bool Accepts(IReadOnlyCollection<string> accepted, string contentType)
        {
            if (accepted == null || accepted.Count == 0)
            {
                return true;
            }

            foreach (var raw in accepted.Where(a => !string.IsNullOrWhiteSpace(a)).Select(a => a.Trim()))
            {
                var type = raw;
                if (TypeIdentifiers.TryGetValue(raw, out var mapped))
                {
                    type = mapped;
                }
                else if (!raw.Contains('/'))
                {
                    type = ContentTypeOf(raw.StartsWith(".") ? raw : "." + raw);
                }

                if (type == "*/*" || string.Equals(type, contentType, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if (type.EndsWith("/*") && contentType.StartsWith(type.Substring(0, type.Length - 1), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The user's pick: the first file of EssentialsHost.PickerDirectory, in ordinal name order, whose content type
        /// passes the filter, copied to a fresh folder under the cache folder. Null (the user cancelled) when the
        /// folder is not set, missing or holds no such file.
        /// </summary>
        public static string PickFromFolder(string picker, Func<string, bool> acceptsContentType)
        {
            var folder = EssentialsHost.PickerDirectory;
            if (folder == null || !Directory.Exists(folder))
            {
                EssentialsHost.Print($"[{picker}] cancelled: no picker folder");
                return null;
            }

            var source = Directory.EnumerateFiles(folder)
                .OrderBy(Path.GetFileName, StringComparer.Ordinal)
                .FirstOrDefault(f => acceptsContentType(ContentTypeOf(f)));
            if (source == null)
            {
                EssentialsHost.Print($"[{picker}] cancelled: no matching file in {folder}");
                return null;
            }

            var target = Path.Combine(EssentialsHost.EnsureDirectory("cache", "picked", Guid.NewGuid().ToString("N")), Path.GetFileName(source));
            File.Copy(source, target);
            EssentialsHost.Print($"[{picker}] picked {source}");
            return target;
        }
    }
}
