/*
 * Renders CorneredFrame on Android by editing the GradientDrawable background that the base frame
 * renderer creates. It sets per-corner radii, converted from Forms units to pixels, and a border
 * stroke. Both updates run once when an element is attached and again when the matching property
 * changes. Either update returns early if the background is not a GradientDrawable or the element
 * gives no value.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.Core.Graphics;
using SylaLia.V2.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using Color = Xamarin.Forms.Color;

namespace SylaLia.Droid.Renderers
{
    public class CorneredFrameRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
    {
        public CorneredFrameRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Frame> e)
        {
            base.OnElementChanged(e);
            // Skipped when the renderer is being detached (no new element) or has no native
            // control yet.
            if (e.NewElement == null || Control == null) return;
            // Clipping to the outline keeps child content inside the rounded corners.
            this.SetClipToOutline(true);
            UpdateCornerRadius();
            UpdateBorderWidth();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == nameof(CorneredFrame.CornerRadiusEx) || e.PropertyName == nameof(CorneredFrame))
            {
                UpdateCornerRadius();
            }

            if (e.PropertyName == nameof(CorneredFrame.BorderWidth) || e.PropertyName == nameof(CorneredFrame))
            {
                UpdateBorderWidth();
            }
        }

        private void UpdateBorderWidth()
        {
            if (!(Control?.Background is GradientDrawable gd))
                return;

            var borderWidth = (Element as CorneredFrame)?.BorderWidth;
            var borderColor = (Element as CorneredFrame)?.BorderColor;

            if (borderWidth == null)
                return;

            // A transparent colour or a width of 0 removes the stroke by setting its width to 0.
            if ((borderColor != null && borderColor.Value.Equals(Color.Transparent)) || borderWidth.Value == 0)
            {
                gd.SetStroke(0, Color.Transparent.ToAndroid());
            }

            // Example: BorderWidth 2 with red gives SetStroke(2, red). The width is passed without
            // ToPixels, unlike the corner radii.
            if (borderWidth.Value > 0 && !borderColor.Value.Equals(Color.Transparent))
            {
                gd.SetStroke(borderWidth.Value, borderColor.Value.ToAndroid());
            }
        }

        private void UpdateCornerRadius()
        {
            if (!(Control?.Background is GradientDrawable gd))
                return;

            var corners = (Element as CorneredFrame)?.CornerRadiusEx;
            if (!corners.HasValue)
                return;

            var tl = Context.ToPixels(corners.Value.TopLeft);
            var tr = Context.ToPixels(corners.Value.TopRight);
            var bl = Context.ToPixels(corners.Value.BottomLeft);
            var br = Context.ToPixels(corners.Value.BottomRight);

            // SetCornerRadii takes four x/y pairs in the order top-left, top-right, bottom-right,
            // bottom-left, so each radius appears twice and the bottom corners are swapped.
            // Example: TopLeft 8 at density 2 gives 16 for both entries of the first pair.
            float[] radii = { tl, tl, tr, tr, br, br, bl, bl };
            gd.SetCornerRadii(radii);
        }
    }
}
