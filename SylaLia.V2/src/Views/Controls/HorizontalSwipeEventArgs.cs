/*
 * Event data that tells whether a horizontal swipe means the previous item or the next one.
 */
using System;

namespace SylaLia.V2.Views.Controls
{
    public class HorizontalSwipeEventArgs : EventArgs
    {
        public HorizontalSwipeEventArgs(HorizontalSwipeType type)
        {
            Type = type;
        }

        public HorizontalSwipeType Type { get; }
    }
}
