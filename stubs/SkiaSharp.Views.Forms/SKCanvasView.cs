// Stand-in for SkiaSharp.Views.Forms: SKCanvasView, SKPaintSurfaceEventArgs and Color.ToSKColor(). There is no
// renderer: InvalidateSurface() paints at once on a real SKSurface (SKSurface.Create) of the view's size, and the
// view repaints when its size changes. Without a screen the pixel scale is 1, so IgnorePixelScaling changes nothing.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public static readonly BindableProperty IgnorePixelScalingProperty =
            BindableProperty.Create(nameof(IgnorePixelScaling), typeof(bool), typeof(SKCanvasView), false,
                propertyChanged: (b, o, n) => ((SKCanvasView)b).InvalidateSurface());

        public bool IgnorePixelScaling
        {
            get => (bool)GetValue(IgnorePixelScalingProperty);
            set => SetValue(IgnorePixelScalingProperty, value);
        }

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// Paints now: the view's laid-out size, else its WidthRequest/HeightRequest; nothing while it has no size.
        /// </summary>
        public void InvalidateSurface()
        {
            var width = (int)Math.Ceiling(Width > 0 ? Width : WidthRequest);
            var height = (int)Math.Ceiling(Height > 0 ? Height : HeightRequest);
            if (width <= 0 || height <= 0) return;

            var info = new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
            using (var surface = SKSurface.Create(info))
            {
                if (surface == null) return;
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
                surface.Canvas.Flush();
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }

    public static class Extensions
    {
        /// <summary>Color.Default, which has no components, gives transparent.</summary>
        public static SKColor ToSKColor(this Color color)
            => new SKColor(Byte(color.R), Byte(color.G), Byte(color.B), Byte(color.A));

        static byte Byte(double component) => (byte)Math.Round(Math.Clamp(component, 0, 1) * 255);
    }
}
