/*
 * Draws a progress ring with SkiaSharp. It paints a full circle in BlankColor, then an arc in
 * ProgressColor that starts at twelve o'clock and runs clockwise in proportion to Progress,
 * clamped to 0..1. A change to any bindable property repaints the view on its own, unless the
 * parent is a CircleBarLayout. In that case InvalidateSurface with four arguments sets all the
 * values and repaints once. OnPaintSurface centres a square of side min(width, height), and
 * DrawProgressCircle draws both arcs into that square.
 */
using System;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public class CircleBarView: SKCanvasView
    {
        /// <summary>
        /// Skia measures angles clockwise from the positive x axis, which points to three o'clock,
        /// so -90 puts the start of the arc at twelve o'clock.
        /// </summary>
        const float startAngle = -90;
        const float sweepAngle = 360;

        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(
            propertyName: nameof(Progress),
            returnType: typeof(double),
            declaringType: typeof(CircleBarView),
            defaultValue: 0.0,
            propertyChanged: OnPropertyChanged
        );

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public static readonly BindableProperty ProgressColorProperty = BindableProperty.Create(
            propertyName: nameof(ProgressColor),
            returnType: typeof(Color),
            declaringType: typeof(CircleBarView),
            defaultValue: Color.Black,
            propertyChanged: OnPropertyChanged
        );

        public Color ProgressColor
        {
            get => (Color)GetValue(ProgressColorProperty);
            set => SetValue(ProgressColorProperty, value);
        }

        public static readonly BindableProperty BlankColorProperty = BindableProperty.Create(
            propertyName: nameof(BlankColor),
            returnType: typeof(Color),
            declaringType: typeof(CircleBarView),
            defaultValue: Color.Gray,
            propertyChanged: OnPropertyChanged
        );

        public Color BlankColor
        {
            get => (Color)GetValue(BlankColorProperty);
            set => SetValue(BlankColorProperty, value);
        }

        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(
            propertyName: nameof(StrokeWidth),
            returnType: typeof(float),
            declaringType: typeof(CircleBarView),
            defaultValue: 10f,
            propertyChanged: OnPropertyChanged
        );

        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        /// <summary>
        /// Sets all four values and then repaints once. For a view inside a CircleBarLayout, the
        /// four setters do not repaint on their own, because OnPropertyChanged returns early.
        /// </summary>
        public void InvalidateSurface(Color progressColor, Color blankColor, float strokeWidth, double progress)
        {
            ProgressColor = progressColor;
            BlankColor = blankColor;
            StrokeWidth = strokeWidth;
            Progress = progress;
            InvalidateSurface();
        }

        public CircleBarView()
        {
			// With pixel scaling not ignored, the canvas works in device pixels, which is why
			// DrawProgressCircle converts StrokeWidth from dp to pixels.
			IgnorePixelScaling = false;
        }

        private static void OnPropertyChanged(BindableObject bindable, object oldVal, object newVal)
        {
            var view = bindable as CircleBarView;
            // Defers to the parent layout, which calls the four-argument InvalidateSurface after
            // it has set every value.
            if (view?.Parent is CircleBarLayout)
                return;

            view?.InvalidateSurface();
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
        {
            var info = args.Info;
            var canvas = args.Surface.Canvas;

            var min = Math.Min(info.Width, info.Height);
            var max = Math.Max(info.Width, info.Height);

            // Centres the square along the longer side. For a 300x200 surface, min is 200 and max
            // is 300, so the canvas moves 50 px to the right. Width and Height are ints, so the
            // division is integer division.
            if (max == info.Width)
                canvas.Translate((max - min) / 2, 0);
            else
                canvas.Translate(0, (max - min) / 2);

            canvas.Clear();

            canvas.Save();
            canvas.RotateDegrees(0, min / 2, min / 2);

            DrawProgressCircle(info, canvas);

            canvas.Restore();
        }

        private void DrawProgressCircle(SKImageInfo info, SKCanvas canvas)
        {
            var strokeWidth = LayoutEx.DpToPixels(StrokeWidth);
            var start = startAngle;
            var min = Math.Min(info.Width, info.Height);
            // Insets the circle by the stroke width on each side, so the stroke, which is centred
            // on the path, stays inside the square. With min 200 and a 10 px stroke, the rect
            // spans 10..190 and the outer edge of the ring lies at 195.
            var rect = new SKRect(strokeWidth, strokeWidth, min - strokeWidth, min - strokeWidth);

            // The background ring covers the full 360 degrees with the default cap.
            var shader = SKShader.CreateColor(BlankColor.ToSKColor());
            var paint = new SKPaint {
                Shader = shader,
                StrokeWidth = strokeWidth,
                IsStroke = true,
                IsAntialias = true
            };

            using (var path = new SKPath())
            {
                path.AddArc(rect, start, sweepAngle);
                canvas.DrawPath(path, paint);
            }

            // For example, Progress 0.25 gives 90 degrees, an arc from twelve to three o'clock.
            // The round cap adds half a stroke width beyond each end of the arc.
            var progress = 360 * GetProgress(Progress);

            shader = SKShader.CreateColor(ProgressColor.ToSKColor());
            paint = new SKPaint {
                Shader = shader,
                StrokeWidth = strokeWidth,
                IsStroke = true,
                IsAntialias = true,
                StrokeCap = SKStrokeCap.Round
            };

            using (var path = new SKPath())
            {
                path.AddArc(rect, start, (float)progress);
                canvas.DrawPath(path, paint);
            }
        }

        /// <summary>
        /// Clamps the value into 0..1, so -0.2 becomes 0 and 1.5 becomes 1.
        /// </summary>
        private double GetProgress(double value)
        {
            if(value<0)
                return 0;

            if(value>1)
                return 1;

            return value;
        }
    }
}
