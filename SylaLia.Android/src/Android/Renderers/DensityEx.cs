using Android.Content;
using AndroidX.Annotations;
using System;

// ReSharper disable once CheckNamespace
namespace SylaLia.Android.Renderers
{
    public static class DensityEx
    {
        public static float ToDroidPixels(this double dp, [NonNull]Context context)
        {
            // Adds half a pixel without truncating. For example, 10 dp at density 2.75 gives 28.0.
            return (float)((dp * context.Resources.DisplayMetrics.Density) + 0.5);
        }

        public static float FromDroidPixels(this float px, [NonNull]Context context)
        {
            // 0.5f is experimentally determined value for round pixels, which were achieved by inverse
            // conversion: from px to dip with round and from dip to px with round
            // this is mandatory, because negative delta leads to black line on bottom on iOS
            // including positive delta leads to whitish line on top
            return (float)Math.Round(((px - 0.5f) / context.Resources.DisplayMetrics.Density), MidpointRounding.AwayFromZero);
        }

        public static float FromDroidPixels(this int px, Context context = null)
        {
            // Falls back to the current activity and throws if there is none. For example, 84 px
            // at density 2.625 gives 32.
            context ??= MainActivity.CurrentActivity;
            return (float)Math.Round((px / context.Resources.DisplayMetrics.Density), MidpointRounding.AwayFromZero);
        }
    }
}
