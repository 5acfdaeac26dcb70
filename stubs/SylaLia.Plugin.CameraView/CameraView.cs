// Stand-in for SylaLia.Plugin.CameraView.CameraView, the in-app camera's view: this machine has no camera, so a
// capture draws the frame the camera would see (a lit scene with the capture's time on it) with SkiaSharp and
// returns it as a small JPEG. IsBusy is true while a capture runs; errors go to the tracker set by SetErrorTracker.
using System;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace SylaLia.Plugin.CameraView
{
    public class CameraView : View
    {
        private const int FrameWidth = 640;
        private const int FrameHeight = 480;
        private const int JpegQuality = 85;

        private static Action<Exception> errorTracker;
        private int capturing;

        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(CameraView), false, BindingMode.OneWayToSource);

        /// <summary>True while a photo is being taken; the view reports it (one way to the source).</summary>
        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public static void SetErrorTracker(Action<Exception> tracker)
        {
            errorTracker = tracker;
        }

        /// <summary>
        /// Takes a photo: the JPEG bytes, or null when a capture is already running or it failed (the error goes
        /// to the tracker).
        /// </summary>
        public async Task<byte[]> CapturePhoto()
        {
            if (Interlocked.Exchange(ref capturing, 1) == 1)
            {
                return null;
            }

            SetBusy(true);
            try
            {
                var takenAt = DateTimeOffset.Now;
                return await Task.Run(() => Render(takenAt)).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                errorTracker?.Invoke(e);
                return null;
            }
            finally
            {
                SetBusy(false);
                Interlocked.Exchange(ref capturing, 0);
            }
        }

        private void SetBusy(bool busy)
        {
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(() => IsBusy = busy);
            }
            else
            {
                IsBusy = busy;
            }
        }

        private static byte[] Render(DateTimeOffset takenAt)
        {
            using var surface = SKSurface.Create(new SKImageInfo(FrameWidth, FrameHeight, SKColorType.Rgba8888, SKAlphaType.Premul));
            if (surface == null)
            {
                throw new InvalidOperationException("The camera frame could not be made");
            }

            var canvas = surface.Canvas;
            // The light falls differently with the time of day, so no two captures look alike.
            var hue = (float)(takenAt.TimeOfDay.TotalSeconds % 360);
            using (var background = new SKPaint())
            {
                background.Shader = SKShader.CreateLinearGradient(
                    new SKPoint(0, 0), new SKPoint(FrameWidth, FrameHeight),
                    new[] { SKColor.FromHsl(hue, 60, 70), SKColor.FromHsl((hue + 120) % 360, 50, 35) },
                    SKShaderTileMode.Clamp);
                canvas.DrawRect(0, 0, FrameWidth, FrameHeight, background);
            }

            using (var shape = new SKPaint { IsAntialias = true, Color = SKColor.FromHsl((hue + 240) % 360, 70, 55) })
            {
                canvas.DrawCircle(FrameWidth * 0.3f, FrameHeight * 0.45f, 90, shape);
                shape.Color = SKColors.White.WithAlpha(160);
                canvas.DrawRoundRect(new SKRect(FrameWidth * 0.5f, FrameHeight * 0.3f, FrameWidth * 0.85f, FrameHeight * 0.7f), 18, 18, shape);
            }

            using (var text = new SKPaint { IsAntialias = true, Color = SKColors.White, TextSize = 28 })
            {
                canvas.DrawText(takenAt.ToString("yyyy-MM-dd HH:mm:ss"), 24, FrameHeight - 28, text);
            }

            canvas.Flush();
            using var image = surface.Snapshot();
            using var data = image.Encode(SKEncodedImageFormat.Jpeg, JpegQuality);
            return data.ToArray();
        }
    }
}
