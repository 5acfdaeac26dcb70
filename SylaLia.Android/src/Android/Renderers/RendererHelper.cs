/*
 * Implements IRendererHelper by asking Xamarin.Forms Platform for the Android renderer attached to
 * a visual element; HasRenderer is true only when that lookup returns non-null.
 */
using Android.Views;
using SylaLia.V2.Views.Controls;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

namespace SylaLia.Android.Renderers
{
    public class RendererHelper: IRendererHelper
    {
        public object GetRenderer(Xamarin.Forms.VisualElement element)
        {
            return Platform.GetRenderer(element);
        }

        public bool HasRenderer(Xamarin.Forms.VisualElement element)
        {
            return GetRenderer(element) != null;
        }
    }
}
