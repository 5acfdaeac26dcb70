using Android.Content;
using Android.Views;

using Xamarin.Forms.Platform.Android;

using SylaLia.V2.Views.Controls;

namespace SylaLia.Android.Renderers
{
    public sealed class CustomScrollViewRenderer : ScrollViewRenderer
    {
        public CustomScrollViewRenderer(Context context) : base(context)
        {
        }

        public override OverScrollMode OverScrollMode {get => OverScrollMode.Never; }

        /// <summary>
        /// The cast throws if this renderer is attached to anything other than a CustomScrollView.
        /// </summary>
        private CustomScrollView ScrollView => (CustomScrollView)Element;

        // Blocks ANY swipe interactions from being sent to the content of the scroll view
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // While scrolling is disabled, base is never called, so the scroll view never starts a
            // drag and touches go on to the children.
            return ScrollView.ScrollEnabled && base.OnInterceptTouchEvent(ev);
        }

        // Blocks a user from being able to manually scroll the scroll view
        public override bool OnTouchEvent(MotionEvent ev)
        {
            // Returning false while disabled leaves the touch unconsumed.
            return ScrollView.ScrollEnabled && base.OnTouchEvent(ev);
        }
    }
}
