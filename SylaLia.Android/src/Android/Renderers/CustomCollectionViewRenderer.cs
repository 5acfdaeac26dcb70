/*
 * Gives CollectionView a renderer whose OverScrollMode property always reads Never, whatever mode
 * the platform would otherwise report.
 */
using Android.Content;
using Android.Views;

using Xamarin.Forms.Platform.Android;

namespace SylaLia.Android.Renderers
{
    public class CustomCollectionViewRenderer : CollectionViewRenderer
    {
        public CustomCollectionViewRenderer(Context context) : base(context)
        {
        }

        public override OverScrollMode OverScrollMode {get => OverScrollMode.Never; }
    }
}
