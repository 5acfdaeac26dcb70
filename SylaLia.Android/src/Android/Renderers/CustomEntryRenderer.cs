/*
 * Base renderer for entries that strips Android's default styling. When a new element and control
 * are present, it removes font padding and inner padding and makes the background transparent.
 * This also drops the default underline. It centers the text only when the element asks for
 * centered horizontal alignment, and only at attach time.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SylaLia.Android.Renderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Element == null || Control == null)
            {
                return;
            }

            ((TextView)Control).SetIncludeFontPadding(false);
            Control.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
            Control.SetPadding(0, 0, 0, 0);

            // GravityFlags.Center centers the text both horizontally and vertically. Later changes
            // to HorizontalTextAlignment are not handled here.
            if (Element?.HorizontalTextAlignment == Xamarin.Forms.TextAlignment.Center && Control != null)
            {
                ((TextView)Control).Gravity = GravityFlags.Center;
            }
        }
    }
}
