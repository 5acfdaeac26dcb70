/*
 * A grid with a settable DebugName string that skips layout invalidation whenever a child is added
 * or removed.
 */
using Xamarin.Forms;

namespace SylaLia.V2.Views.Layouts
{
    public class BaseGrid : Grid
    {
        public string DebugName { get; set; }

        protected override bool ShouldInvalidateOnChildAdded(View child)
        {
            return false;
        }

        protected override bool ShouldInvalidateOnChildRemoved(View child)
        {
            return false;
        }
    }
}
