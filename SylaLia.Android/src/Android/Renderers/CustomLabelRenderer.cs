/*
 * Strips the default TextView spacing from every Label this renderer handles. Once a new element
 * and control both exist, it turns off font padding, zeroes the inner padding and clears the
 * background to transparent. The label's layout size then matches its text.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SylaLia.Android.Renderers
{
    public class CustomLabelRenderer : LabelRenderer
    {
        public CustomLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Element == null || Control == null)
            {
                return;
            }

            Control.SetIncludeFontPadding(false);
            Control.SetBackgroundColor(Xamarin.Forms.Color.Transparent.ToAndroid());
            Control.SetPadding(0, 0, 0, 0);
        }
    }
}
