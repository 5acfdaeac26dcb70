// Stand-in for the ImageFromXamarinUI package: this machine has no renderer, so the view is drawn plainly on a
// SkiaSharp surface of its size (or a phone's width): its background, then the text of its labels from top to bottom.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace ImageFromXamarinUI
{
    public static class VisualElementExtension
    {
        /// <summary>The view as a PNG image.</summary>
        public static Task<Stream> CaptureImageAsync(this VisualElement view, Color? backgroundColor = null)
        {
            var texts = Descendants(view).OfType<Label>().Where(l => l.IsVisible)
                .Select(l => l.Text ?? l.FormattedText?.ToString()).Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
            var width = view.Width > 0 ? (int)Math.Ceiling(view.Width) : 360;
            var height = view.Height > 0 ? (int)Math.Ceiling(view.Height) : 16 + 20 * texts.Count;
            var background = backgroundColor ?? (view.BackgroundColor.IsDefault ? Color.White : view.BackgroundColor);

            using (var bitmap = new SKBitmap(width, height))
            using (var canvas = new SKCanvas(bitmap))
            using (var paint = new SKPaint { Color = SKColors.Black, TextSize = 14, IsAntialias = true })
            {
                canvas.Clear(background.ToSKColor());
                for (var i = 0; i < texts.Count; i++)
                {
                    canvas.DrawText(texts[i], 8, 24 + 20 * i, paint);
                }

                var image = new MemoryStream();
                bitmap.Encode(image, SKEncodedImageFormat.Png, 100);
                image.Position = 0;
                return Task.FromResult<Stream>(image);
            }
        }

        private static System.Collections.Generic.IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));
    }
}
