/*
 * Root grid that never re-lays out when a child view is added or removed, since both hooks return
 * false.
 */
using SylaLia.V2.Views.Layouts.Logging;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Layouts
{
    public class RootGrid : DebugGrid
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
