/*
 * An absolute layout built on DebugAbsoluteLayout that never invalidates its own layout when a
 * child is added or removed.
 */
using SylaLia.V2.Views.Layouts.Logging;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Layouts
{
    public class BaseAbsoluteLayout : DebugAbsoluteLayout
    {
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
