/*
 * Gets images and files from the device and returns them as byte arrays tagged with a FileType. A
 * default tuple means nothing was produced. The gallery and camera paths pass the picked or
 * captured stream to the image helper, which crops or compresses it. The in-app camera path shows
 * an overlay and waits for its view model to complete a shared TaskCompletionSource. PickFile
 * merges the requested picker types and reads the chosen file into memory, and most failures end
 * in a logged or silent default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SylaLia.V2;
using SylaLia.V2.Services.Media;
using SylaLia.V2.Services.Media.Camera;
using SylaLia.V2.Services.OverlayPresenter;
using SylaLia.V2.Services.Permissions;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Extensions;
using NativeMedia;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SylaLia.Services.Media
{
    public class MediaService : IMediaService
    {
        readonly IImageHelper compressImage;
        readonly IPermissionsService permissions;
        /// <summary>
        /// Factory that builds the overlay's view model around the completion source awaited in
        /// GetJpgFromInAppCamera, so that view model is what delivers the captured bytes.
        /// </summary>
        readonly Func<TaskCompletionSource<byte[]>, CameraOverlayVm> cameraVm;
        readonly IOverlayPresenter overlayPresenter;

        public MediaService(IImageHelper compressImage, 
                            IPermissionsService permissions,
                            Func<TaskCompletionSource<byte[]>, CameraOverlayVm> cameraVm,
                            IOverlayPresenter overlayPresenter)
        {
            this.compressImage = compressImage;
            this.permissions = permissions;
            this.cameraVm = cameraVm;
            this.overlayPresenter = overlayPresenter;
        }

        public async Task<(byte[] Data, FileType Type)> PickJpgAvatar(CancellationToken ct)
        {
            try
            {
                // Limits the pick to one image, and only the first returned file is used below.
                var request = new MediaPickRequest(1, MediaFileType.Image);
                request.PresentationSourceBounds = System.Drawing.Rectangle.Empty;

                var result = await MediaGallery.PickAsync(request, ct);

                var file = result?.Files?.ToArray()?.FirstOrDefault();

                if (file.IsDefault())
                    return default;

                if (file.Type != MediaFileType.Image)
                    throw new NotSupportedException("Unknown image format");

                // Disposed at the end of the try, after the helper has finished reading it.
                await using var stream = await file.OpenReadAsync();

                // The avatar is cropped to a square, with 1024 passed as the size; PickImage
                // instead compresses without cropping, at quality 0.95.
                return (await this.compressImage.CropToSquareAndResize(stream, 1024), FileType.Jpg);
            }
            catch(OperationCanceledException)
            {                
            }
            catch (Exception e)
            {
                Log.Logger.Error(e);
            }

            return default;
        }

        public async Task<(byte[] Data, FileType Type)> PickImage(CancellationToken ct = default)
        {
            try
            {
                var request = new MediaPickRequest(1, MediaFileType.Image);
                request.PresentationSourceBounds = System.Drawing.Rectangle.Empty;

                var result = await MediaGallery.PickAsync(request, ct);

                var file = result?.Files?.ToArray()?.FirstOrDefault();

                if (file.IsDefault())
                    return default;

                if (file.Type != MediaFileType.Image)
                    throw new NotSupportedException("Unknown image format");

                await using var stream = await file.OpenReadAsync();

                return (await this.compressImage.CompressToJpgAndResize(stream, 1024, 0.95), FileType.Jpg);
            }
            catch(OperationCanceledException)
            {               
            }
            catch (Exception e)
            {
                Log.Logger.Error(e);
            }

            return default;
        }

        public async Task<(byte[] Data, FileType Type)> TakeImage()
        {
            try
            {
                // CapturePhotoAsync is started on the main thread, and its awaited result comes
                // back here. This method takes no token, and every exception is logged and returns
                // default.
                var result = await Device.InvokeOnMainThreadAsync(async () =>
                {
                    return await MediaPicker.CapturePhotoAsync();
                });

                if (result.IsDefault())
                    return default;

                var stream = await result.OpenReadAsync();

                if (stream.IsDefault())
                    return default;

                // Captures use 256 as the size, smaller than the 1024 used for gallery picks.
                return (await this.compressImage.CropToSquareAndResize(stream, 256), FileType.Jpg);
            }
            catch (Exception e)
            {
                Log.Logger.Error(e);
            }

            return default;
        }

        public async Task<(byte[] Data, FileType Type)> GetJpgFromInAppCamera(CancellationToken ct = default)
        {
            var granted = await this.permissions.CheckAndRequestCameraAsync();

            // A denied permission returns default without showing the overlay.
            if (granted is false)
                return default;

            var tcs = new TaskCompletionSource<byte[]>();

            await this.overlayPresenter.Show(async () => this.cameraVm(tcs));

            byte[] image;

            try
            {
                // Cancelling the token cancels the pending task. The registration is disposed when
                // the try exits, so a later cancel has no effect.
                await using var _ = ct.Register(() => tcs.TrySetCanceled());

                image = await tcs.Task;
            }
            catch (OperationCanceledException)
            {
                // Cancellation still returns FileType.Jpg, but with null data. Only cancellation
                // is caught, so an exception set on the task by the view model reaches the caller.
                image = null;
            }

            return (image, FileType.Jpg);
        }

        public async Task<(byte[] Data, FileType Type)> PickFile(FilePickerFileType[] types, CancellationToken ct)
        {
            try
            {
                FileResult file = null;

                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    file = await FilePicker.PickAsync(new PickOptions() { FileTypes = JoinFileTypes(types) });
                });

                // The token is checked only after the picker closes, because the picker call
                // itself never receives it.
                if (ct.IsCancellationRequested)
                    return default;

                await using var stream = await file.OpenReadAsync();

                // The token only stops the copy if it is cancelled before the task starts; after
                // that, the whole stream is read.
                var bytes = await Task.Run(() => ReadBytes(stream), ct);

                return (bytes, file.ContentType.ToFileType());
            }
            catch (OperationCanceledException)
            {
            }
            catch
            {
            }

            return default;
        }

        /// <summary>
        /// Flattens the current-platform values of every given type into one type for the current
        /// platform. For example, [".pdf"] and [".png", ".jpg"] become one type with three entries,
        /// and a null or empty input gives an empty list.
        /// </summary>
        static FilePickerFileType JoinFileTypes(params FilePickerFileType[] types)
        {
            var results = new List<string>();

            if (types != null && types.Length != 0)
                results.AddRange(types.SelectMany(a => a.Value));

            return new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>> {
                { DeviceInfo.Platform, results }
                });
        }

        static byte[] ReadBytes(Stream input)
        {
            using var ms = new MemoryStream();
            // Copies from the stream's current position to its end.
            input.CopyTo(ms);
            return ms.ToArray();
        }
    }
}
