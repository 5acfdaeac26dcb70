/*
 * Draws a standalone progress ring. Only Progress is bindable, and a change to it repaints the
 * view. The other appearance properties are plain properties that take effect at the next paint.
 * Progress is not clamped, and a value above 1 is read as a percentage. The arc colour comes from
 * a three-colour palette chosen by Progress, unless IsStaticColor keeps ProgressColor.
 */
using SkiaSharp.Views.Forms;
using SkiaSharp;
using System;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public class CircleProgressBarView : SKCanvasView
    {
        const float StartAngle = -90;
        const float SweepAngle = 360;

        /// <summary>
        /// The bindable type is float, so values set through the double property are converted
        /// to float before they are stored.
        /// </summary>
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(
            propertyName: nameof(Progress),
            returnType: typeof(float),
            declaringType: typeof(CircleProgressBarView),
            defaultValue: 0f,
            propertyChanged: OnPropertyChanged
        );

        public double Progress
        {
            get => (float)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, (float)value);
        }

        /// <summary>
        /// These setters do not call InvalidateSurface, so a change shows only when something else
        /// triggers a paint.
        /// </summary>
        public bool IsStaticColor { get; set; }
        public Color ProgressColor { get; set; } = colors[0];
        public Color BackColor { get; set; } = Color.White;
        public int StrokeWidth { get; set; } = 10;
        public bool IsRoundCap { get; set; } = true;

        private static void OnPropertyChanged(BindableObject bindable, object oldVal, object newVal)
        {
            (bindable as CircleProgressBarView)?.InvalidateSurface();
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
        {
            var info = args.Info;
            var canvas = args.Surface.Canvas;

            var min = Math.Min(info.Width, info.Height);
            var max = Math.Max(info.Width, info.Height);

            // Shifts along the longer side so the ring is centred on the surface.
            canvas.Translate((info.Width - min) / 2, (info.Height - min) / 2);

            canvas.Clear();

            canvas.Save();
            canvas.RotateDegrees(0, min / 2, min / 2);

            DrawProgressCircle(info, canvas);

            canvas.Restore();
        }

        private void DrawProgressCircle(SKImageInfo info, SKCanvas canvas)
        {
            var min = Math.Min(info.Width, info.Height);
            // StrokeWidth is used directly in surface pixels, with no dp conversion.
            var rect = new SKRect(StrokeWidth, StrokeWidth, min - StrokeWidth, min - StrokeWidth);

            var shader = SKShader.CreateColor(BackColor.ToSKColor());
            var paint = new SKPaint
            {
                Shader = shader,
                StrokeWidth = StrokeWidth,
                IsStroke = true,
                IsAntialias = true
            };

            using (var path = new SKPath())
            {
                path.AddArc(rect, StartAngle, SweepAngle);
                canvas.DrawPath(path, paint);
            }

            // GetProgress divides values above 1 by 100, so 45 and 0.45 both give a 162-degree
            // arc. No clamping is applied to the result.
            var progress = 360 * GetProgress();
            // The chosen colour is written back to ProgressColor. After a paint in palette mode,
            // the property therefore holds the last palette colour, and that colour stays if
            // IsStaticColor is then turned on.
            ProgressColor = GetCurrentColor();

            shader = SKShader.CreateColor(ProgressColor.ToSKColor());
            // IsRoundCap picks a round or a square end for the progress arc.
            paint = new SKPaint
            {
                Shader = shader,
                StrokeWidth = StrokeWidth,
                IsStroke = true,
                IsAntialias = true,
                StrokeCap = IsRoundCap ? SKStrokeCap.Round : SKStrokeCap.Square
            };

            using (var path = new SKPath())
            {
                path.AddArc(rect, StartAngle, (float)progress);
                canvas.DrawPath(path, paint);
            }
        }

        private double GetProgress()
        {
            if (Progress > 1)
                return Progress / 100.0d;

            return Progress;
        }

        static Color[] colors = new Color[]
        {
            Color.FromHex("#FFB47AFA"),
            Color.FromHex("#FFFAE17A"),
            Color.FromHex("#FFFA7A7A")
        };

        /// <summary>
        /// Compares the raw Progress value with the thresholds: 0.5 gives colors[0], 0.7 gives
        /// colors[1] and 0.95 gives colors[2].
        /// </summary>
        private Color GetCurrentColor()
        {
            if (IsStaticColor)
                return ProgressColor;

            if (Progress <= 0.5)
                return colors[0];

            if (Progress <= 0.9)
                return colors[1];

            return colors[2];
        }
    }
}
