/*
 * Replaces the label's native view with an AppCompatTextView and turns on uniform text
 * auto-sizing, so the text shrinks to fit its bounds. The size range comes from the
 * AutoSizeLabel's FontSize and MinFontSize. It is applied once when the element is attached and
 * again whenever either property changes. The label's font padding, background and padding are
 * stripped at attach time.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;
using SylaLia.Android.Renderers.Helpers;
using SylaLia.V2.Views.Controls;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SylaLia.Android.Renderers
{
    public class AutoSizeLabelRenderer : Helpers.LabelRenderer
    {
        public AutoSizeLabelRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// TextViewCompat's auto-size call in SetMinimumFontSize needs a view that supports
        /// auto-sizing, which AppCompatTextView does.
        /// </summary>
        protected override TextView CreateNativeControl()
        {
            // Set the Android supported AppCompatTextView control to the native control
            return new AppCompatTextView(Context);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Element == null || Control == null)
            {
                return;
            }

            // Without font padding, the label's measured height hugs the glyphs. Zero padding and
            // a transparent background keep the native view from adding space or color around the
            // text.
            Control.SetIncludeFontPadding(false);
            Control.SetBackgroundColor(Xamarin.Forms.Color.Transparent.ToAndroid());
            Control.SetPadding(0, 0, 0, 0);
            // This also runs for plain Labels, but SetMinimumFontSize returns at once unless the
            // element is an AutoSizeLabel.
            SetMinimumFontSize();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Only the two properties that feed the size range rebuild the auto-size
            // configuration. Other changes go to the base renderer alone.
            if (e.PropertyName == AutoSizeLabel.FontSizeProperty.PropertyName
                || e.PropertyName == AutoSizeLabel.MinFontSizeProperty.PropertyName)
            {
                SetMinimumFontSize();
            }
        }

        void SetMinimumFontSize()
        {
            if (Element is not AutoSizeLabel label)
            {
                return;
            }

            // Rounds half away from zero, so FontSize 14.5 gives 15. The floor of 2 leaves room
            // for a minimum below it.
            int maxSize = Math.Max(2, (int)Math.Round(label.FontSize, MidpointRounding.AwayFromZero));
            // The minimum is clamped to the range 1 to max-1, so it always stays below the
            // maximum. For example, FontSize 16 with MinFontSize 20 gives min 15, and MinFontSize
            // 0 gives min 1.
            int minSize = Math.Max(1, Math.Min((int)Math.Round(label.MinFontSize, MidpointRounding.AwayFromZero), maxSize - 1));
            // Sizes step by 1 sp between min and max.
            TextViewCompat.SetAutoSizeTextTypeUniformWithConfiguration(this.Control, minSize, maxSize, 1, (int)ComplexUnitType.Sp);
        }
    }
}
