// Stand-in for NativeMedia's MediaGallery (the phone's gallery): the user's pick is the first picture or video (as
// the request asks) in the picker folder that the start names; none means the user
// backed out and the result holds no files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials.Host;

namespace NativeMedia
{
    public enum MediaFileType
    {
        Image = 0,
        Video = 1,
    }

    public class MediaPickRequest
    {
        public MediaPickRequest(int selectionLimit = 1, params MediaFileType[] types)
        {
            Types = types == null || types.Length == 0 ? new[] { MediaFileType.Image, MediaFileType.Video } : types;
        }

        public MediaFileType[] Types { get; }

        /// <summary>Where an iPad shows the picker's popover; nothing to place here.</summary>
        public System.Drawing.Rectangle PresentationSourceBounds { get; set; }
    }

    public interface IMediaFile : IDisposable
    {
        MediaFileType Type { get; }

        Task<Stream> OpenReadAsync();
    }

    public class MediaPickResult
    {
        internal MediaPickResult(IEnumerable<IMediaFile> files)
        {
            Files = files;
        }

        public IEnumerable<IMediaFile> Files { get; }
    }

    internal sealed class MediaFile : IMediaFile
    {
        private readonly string path;

        internal MediaFile(string path, MediaFileType type)
        {
            this.path = path;
            Type = type;
        }

        public MediaFileType Type { get; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(path));

        /// <summary>The gallery's copy is the app's to drop.</summary>
        public void Dispose()
        {
            try
            {
                File.Delete(path);
            }
            catch (IOException)
            {
                // still open elsewhere: left in the cache folder
            }
        }
    }

    public static class MediaGallery
    {
        public static Task<MediaPickResult> PickAsync(MediaPickRequest request, CancellationToken token = default)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            token.ThrowIfCancellationRequested();
            var wantsImages = request.Types.Contains(MediaFileType.Image);
            var wantsVideos = request.Types.Contains(MediaFileType.Video);
            var files = new List<IMediaFile>();
            // The user picks one file, the first that fits; a larger limit is not used by the app.
            var path = HostFiles.PickFromFolder("gallery", type =>
                (wantsImages && HostFiles.IsImage(type)) || (wantsVideos && HostFiles.IsVideo(type)));
            if (path != null)
            {
                files.Add(new MediaFile(path, HostFiles.IsImage(HostFiles.ContentTypeOf(path)) ? MediaFileType.Image : MediaFileType.Video));
            }

            return Task.FromResult(new MediaPickResult(files));
        }
    }
}
