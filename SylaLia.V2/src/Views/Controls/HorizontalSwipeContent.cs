/*
 * Turns a physical swipe direction into a Previous or Next event and takes right-to-left layout
 * into account.
 */
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public class HorizontalSwipeContent : ContentView
    {
        public event HorizontalSwipeHandler Swiped;

        public void OnSwiped(bool isRight)
        {
            // In a left-to-right layout a left swipe means Previous, and a right-to-left layout
            // reverses this.
            if ((LayoutEx.IsRightToLeft && isRight)
                || (!LayoutEx.IsRightToLeft && !isRight))
                Swiped?.Invoke(this, new HorizontalSwipeEventArgs(HorizontalSwipeType.Previous));
            else
                Swiped?.Invoke(this, new HorizontalSwipeEventArgs(HorizontalSwipeType.Next));
        }
    }
}
