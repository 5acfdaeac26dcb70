// Stand-in for the Android head's platform services (SylaLia.Android Droid/Android Services): this machine's versions of
// what RegisterPlatformServices registers, used by the phone host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using SkiaSharp;
using SylaLia.V2.Services.Media;
using SylaLia.V2.Services.Notifications;
using SylaLia.V2.Services.PlatformServices;
using SylaLia.V2.Views;
using Xamarin.Forms;

namespace PhoneHost
{
    /// <summary>Crops, resizes and compresses real images with SkiaSharp, turning them upright by their EXIF origin.</summary>
    public class ImageHelper : IImageHelper
    {
        public double GetAspectRatio(string filePath)
        {
            using var codec = File.Exists(filePath) ? SKCodec.Create(filePath) : null;
            return codec == null || codec.Info.Height <= 0 ? 0 : (double)codec.Info.Width / codec.Info.Height;
        }

        public Task<byte[]> CropToSquareAndResize(Stream imageStream, int maxSize, double quality = 0.6f) => Task.Run(() => Resize(imageStream, maxSize, quality, true));

        public Task<byte[]> CompressToJpgAndResize(Stream imageStream, int maxSize, double quality = 0.9f) => Task.Run(() => Resize(imageStream, maxSize, quality, false));

        private static byte[] Resize(Stream imageStream, int maxSize, double quality, bool square)
        {
            using var codec = SKCodec.Create(imageStream);
            if (codec == null) return null;
            using var decoded = SKBitmap.Decode(codec);
            using var upright = Upright(decoded, codec.EncodedOrigin);

            var source = square
                ? SKRectI.Create((upright.Width - Math.Min(upright.Width, upright.Height)) / 2, (upright.Height - Math.Min(upright.Width, upright.Height)) / 2, Math.Min(upright.Width, upright.Height), Math.Min(upright.Width, upright.Height))
                : SKRectI.Create(0, 0, upright.Width, upright.Height);
            var scale = Math.Min(1.0, (double)maxSize / Math.Max(source.Width, source.Height));
            var info = new SKImageInfo(Math.Max(1, (int)(source.Width * scale)), Math.Max(1, (int)(source.Height * scale)));

            using var surface = SKSurface.Create(info);
            using var paint = new SKPaint { FilterQuality = SKFilterQuality.High };
            surface.Canvas.DrawBitmap(upright, source, SKRect.Create(info.Width, info.Height), paint);
            using var image = surface.Snapshot();
            using var data = image.Encode(SKEncodedImageFormat.Jpeg, (int)Math.Round(quality * 100, MidpointRounding.AwayFromZero));
            return data.ToArray();
        }

        private static SKBitmap Upright(SKBitmap bitmap, SKEncodedOrigin origin)
        {
            var degrees = origin switch { SKEncodedOrigin.RightTop => 90, SKEncodedOrigin.BottomRight => 180, SKEncodedOrigin.LeftBottom => 270, _ => 0 };
            var rotated = degrees % 180 == 0 ? new SKBitmap(bitmap.Width, bitmap.Height) : new SKBitmap(bitmap.Height, bitmap.Width);
            using var canvas = new SKCanvas(rotated);
            canvas.Translate(rotated.Width / 2f, rotated.Height / 2f);
            canvas.RotateDegrees(degrees);
            canvas.DrawBitmap(bitmap, -bitmap.Width / 2f, -bitmap.Height / 2f);
            return rotated;
        }
    }

    public class PlatformLocaleService : IPlatformLocaleService
    {
        public string GetCurrentCultureInfo() => string.IsNullOrEmpty(CultureInfo.CurrentUICulture.Name) ? "en" : CultureInfo.CurrentUICulture.Name;

        public string GetCountryCode() => CultureInfo.CurrentCulture.Name.Length > 0 ? new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName : null;

        public void SetCulture(string cultureName)
        {
            var culture = new CultureInfo(cultureName);
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = culture;
        }

        public void CheckCulturesOnInfoPlist(IEnumerable<CultureInfo> cultures)
        {
        }

        public bool HasGlyph(string emoji) => true;
    }

    /// <summary>A phone screen without cut-outs or a keyboard; the status bar's colour and tone are kept.</summary>
    public class PlatformDisplayHelper : IPlatformDisplayHelper
    {
        public Subject<Thickness> SafeArea { get; } = new Subject<Thickness>();

        public Subject<double> KeyboardSize { get; } = new Subject<double>();

        public Color StatusBarColor { get; private set; }

        public StatusBarTone StatusBarTone { get; private set; }

        public Thickness GetSafeArea() => new Thickness(0);

        public void SetStatusBarColor(Color color) => StatusBarColor = color;

        public void SetStatusBarStyle(StatusBarTone tone) => StatusBarTone = tone;

        public void DismissKeyboard() => KeyboardSize.OnNext(0);
    }

    public class SystemNavigationService : ISystemNavigationService
    {
        public void NavigateToAppSettings() => Console.WriteLine("(the system opens this app's settings)");
    }

    /// <summary>The loading dialog the screen shows over the page while it is up.</summary>
    public class PlatformLoadingDialog : LoadingDialog
    {
        public string ShownText => IsShowing ? currentText ?? "" : null;
    }

    public class NotificationsCleaner : INotificationsCleaner
    {
        public void ClearAll() => Console.WriteLine("(system notifications cleared)");
    }

    public class PlatformDeviceInfo : IDeviceInfo
    {
        public DevicePerformance GetPerformance() => Environment.ProcessorCount <= 4 ? DevicePerformance.General : DevicePerformance.High;
    }
}
