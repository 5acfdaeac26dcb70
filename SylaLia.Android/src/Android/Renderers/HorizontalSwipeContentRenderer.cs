/*
 * Detects horizontal flings over a HorizontalSwipeContent and reports their direction to it. Every
 * touch event that passes through OnInterceptTouchEvent is copied into a GestureDetector, which
 * calls back into this renderer as its listener. OnFling decides whether the motion counts as a
 * horizontal swipe. The other listener callbacks do nothing and claim no events.
 */
using System;
using Android.Content;
using Android.Views;
using SylaLia.V2.Views.Controls;
using Xamarin.Forms.Platform.Android;

namespace SylaLia.Android.Renderers
{
    public class HorizontalSwipeContentRenderer : ViewRenderer, GestureDetector.IOnGestureListener
    {
        /// <summary>
        /// Minimum horizontal travel in pixels between the fling's start and end events.
        /// </summary>
        private const int SwipeDistanceThreshold = 50;
        /// <summary>
        /// Minimum horizontal fling speed, in pixels per second as reported by GestureDetector.
        /// </summary>
        private const int SwipeVelocityThreshold = 20;

        private readonly GestureDetector _gestureDetector;

        public HorizontalSwipeContentRenderer(Context context) : base(context)
        {
            _gestureDetector = new GestureDetector(context, this);
        }

        /// <summary>
        /// Intercept sees events even when a child view handles them, so flings over interactive
        /// content are still detected. The base result is returned unchanged, so watching events
        /// never steals them from children.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (Element is HorizontalSwipeContent)
            {
                _gestureDetector.OnTouchEvent(ev);
            }

            return base.OnInterceptTouchEvent(ev);
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            if (Element is not HorizontalSwipeContent formsView)
            {
                return false;
            }

            float diffX = e2.GetX() - e1.GetX();
            float diffY = e2.GetY() - e1.GetY();

            // A fling counts only when it is more horizontal than vertical, travels more than 50
            // px across, and moves faster than 20 px/s. For example, dx=120, dy=30, vx=800 is
            // accepted, while dx=-40 is rejected for distance.
            if (Math.Abs(diffX) <= Math.Abs(diffY)|| Math.Abs(diffX) <= SwipeDistanceThreshold
                || Math.Abs(velocityX) <= SwipeVelocityThreshold)
            {
                return false;
            }

            // True means the finger moved right, that is, end x greater than start x.
            formsView.OnSwiped(diffX > 0);

            return true;
        }

        /// <summary>
        /// Returning false leaves the down event unclaimed. Detection still works because intercept
        /// feeds the detector every event.
        /// </summary>
        public bool OnDown(MotionEvent e) => false;

        public void OnLongPress(MotionEvent e) { }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;

        public void OnShowPress(MotionEvent e) { }

        public bool OnSingleTapUp(MotionEvent e) => false;
    }
}
