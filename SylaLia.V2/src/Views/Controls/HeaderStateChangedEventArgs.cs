/*
 * Carries one sticky-header update: whether a header should stick, the index of its group, and how
 * far the next group header is from the edge.
 */
using System;

namespace SylaLia.V2.Views.Controls
{
    public class HeaderStateChangedEventArgs : EventArgs
    {
        #region Properties

        public bool Stick { get; }
        public int GroupIndex { get; }
        public double NextHeaderToEdgeDistance { get; }

        #endregion

        #region Methods

        /// <summary>
        /// StickyHeaderListView uses GroupIndex to index ItemsSource and treats a distance of zero
        /// or less as no push.
        /// </summary>
        public HeaderStateChangedEventArgs(bool state, int groupIndex, double nextHeaderToEdgeDistance)
        {
            Stick = state;
            GroupIndex = groupIndex;
            NextHeaderToEdgeDistance = nextHeaderToEdgeDistance;
        }

        #endregion
    }
}
