/*
 * Strips the default Android styling from Editor. It removes the extra font padding and makes the
 * background transparent once the native control exists. When there is no control, the
 * null-conditional calls do nothing.
 */
using Android.Content;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SylaLia.Android.Renderers
{
    public class CustomEditorRenderer : EditorRenderer
    {
        public CustomEditorRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            ((TextView)Control)?.SetIncludeFontPadding(false);
            Control?.SetBackgroundColor(Xamarin.Forms.Color.Transparent.ToAndroid());
        }
    }
}
