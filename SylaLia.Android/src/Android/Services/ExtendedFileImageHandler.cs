/*
 * Lets the Android image pipeline load ExtendedFileImageSource instances as bitmaps. For any other
 * source, or an empty one, it returns null. Otherwise it asks the source for a stream and decodes
 * it with BitmapFactory. It disposes the stream once decoding ends, whether decoding succeeds or
 * throws.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using SylaLia.V2.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using FileImageSource = Xamarin.Forms.FileImageSource;

namespace SylaLia.Android.Services
{
    /// <summary>
    /// A handler class for loading images from various file sources.
    /// </summary>
    public class ExtendedFileImageHandler : IImageSourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(
            ImageSource imageSource, 
            Context context, 
            CancellationToken cancellationToken = default)
        {
            if (imageSource is not ExtendedFileImageSource)
            {
                return null;
            }

            if (imageSource == null || imageSource.IsEmpty)
            {
                return null;
            }

            Stream stream = null;
            try
            {
                // ConfigureAwait(false) means the decode and disposal that follow may run off the
                // caller's thread. The token is passed only to the stream fetch.
                stream = await ((ExtendedFileImageSource)imageSource).GetStreamAsync(cancellationToken).ConfigureAwait(false);

                if (stream == null)
                {
                    // A source that yields no stream produces no bitmap rather than an error.
                    return null;
                }

                return await BitmapFactory.DecodeStreamAsync(stream);
            }
            finally
            {
#pragma warning disable ConfigureAwaitEnforcer
                if (stream != null)
                {
                    // Runs on every exit path once a stream exists, including cancellation or
                    // decode failure.
                    await stream.DisposeAsync();
                }
#pragma warning restore ConfigureAwaitEnforcer
            }
        }
    }
}
