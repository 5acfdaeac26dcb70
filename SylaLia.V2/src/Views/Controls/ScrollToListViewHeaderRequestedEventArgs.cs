/*
 * Carries a request to scroll a list view to a group header. It implements the Forms
 * templated-items scroll-request interface, so it holds a group, a position and an animate flag.
 */
using System;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public class ScrollToListViewHeaderRequestedEventArgs : EventArgs, ITemplatedItemsListScrollToRequestedEventArgs
    {
        #region Properties

        public ScrollToPosition Position { get; }
        public bool ShouldAnimate { get; }

        public object Group { get; }

        /// <summary>
        /// The constructor never assigns Item, and its setter is private, so Item stays null.
        /// </summary>
        public object Item { get; private set; }

        #endregion

        #region Methods

        public ScrollToListViewHeaderRequestedEventArgs(object group, ScrollToPosition position, bool shouldAnimate)
        {
            Group = group;
            Position = position;
            ShouldAnimate = shouldAnimate;
        }

        #endregion
    }
}
