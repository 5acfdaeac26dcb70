/*
 * Extends the Xamarin.Forms ListView renderer for a StickyHeaderListView in two ways. On every
 * native scroll it works out which group's header belongs at the top and how far that header is
 * pushed, and reports this through the element's SendHeaderStateChanged. When the element raises
 * ScrollToGroupHeaderRequested, it scrolls the native list to that group's header row, animated or
 * not, aligned to start, center or end. OnElementChanged moves both subscriptions from the old
 * element to the new one. The density read in the constructor turns pixel offsets into
 * density-independent units.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SylaLia.V2.Views.Controls;
using static Android.Views.View;
using AbsListView = Android.Widget.AbsListView;
using ListView = Xamarin.Forms.ListView;
using View = Android.Views.View;


namespace SylaLia.Android.Renderers
{
    public class StickyHeaderListViewRenderer : ListViewRenderer
    {
        /// <summary>
        /// Pixels per density-independent unit for this context, read once in the constructor.
        /// </summary>
        readonly float density;

        StickyHeaderListView CustomElement => (StickyHeaderListView)Element;

        public StickyHeaderListViewRenderer(Context cnx) : base(cnx)
        {
            density = cnx.Resources.DisplayMetrics.Density;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);

            // The old element's handlers are removed first, so a replaced element stops driving
            // this renderer.
            if (e.OldElement != null && Control != null)
            {
                Control.Scroll -= HandleHeader;
                ((StickyHeaderListView)e.OldElement).ScrollToGroupHeaderRequested -= OnScrollToHeaderRequested;
            }

            if (e.NewElement != null)
            {
                ((StickyHeaderListView)e.NewElement).ScrollToGroupHeaderRequested += OnScrollToHeaderRequested;

                if (Control != null)
                    Control.Scroll += HandleHeader;
            }
        }

        /// <summary>
        /// firstTop is the bottom edge, in pixels, of the first child row. A zero distance within
        /// the group means the first visible row is a group header. If that header's bottom is
        /// still below the list top and it is not the first group, the previous group is reported
        /// with that edge as the offset. Example: density 2 and a 60 px bottom give 30. Otherwise
        /// the visible group is reported with offset zero.
        /// </summary>
        void HandleHeader(object sender, AbsListView.ScrollEventArgs args)
        {
            if (Element.TemplatedItems.Count == 0 || args.View == null)
                return;
            var listView = (ViewGroup)args.View;

            var firstRow = listView.GetChildAt(0);

            if (firstRow == null)
                return;

            int firstTop = firstRow.Bottom;

            int firstGroupVisible = Element.TemplatedItems.GetGroupIndexFromGlobal(args.FirstVisibleItem, out int distanceFromTopInGroup);

            bool stick = distanceFromTopInGroup == 0 && (firstTop) > 0 && firstGroupVisible > 0;
            if (stick)
                SendHeaderStateChanged(true, firstGroupVisible - 1, Math.Abs(firstTop) / density);
            else
                SendHeaderStateChanged(true, firstGroupVisible, 0);
        }

        private void SendHeaderStateChanged(bool stick, int groupIndex, double verticalOffset)
        {
            CustomElement?.SendHeaderStateChanged( new HeaderStateChangedEventArgs(stick, groupIndex, verticalOffset));
        }

        void OnScrollToHeaderRequested(object sender, ScrollToListViewHeaderRequestedEventArgs e)
        {
            var scrollArgs = e as ITemplatedItemsListScrollToRequestedEventArgs;

            // Nothing happens without an element, an adapter, grouping turned on, and a target
            // group.
            if (Element == null || Control?.Adapter == null || !Element.IsGroupingEnabled || e.Group == null)
                return;

            var itemsSource = Element.TemplatedItems;
            // Item1 is the group index, and -1 when the group is not found in the templated items.
            var result = itemsSource.GetGroupAndIndexOfItem(scrollArgs.Group, scrollArgs.Item);
            int group = result.Item1;

            if (group == -1)
                return;

            ITemplatedItemsList<Cell> groupTemplated = itemsSource.GetGroup(group);
            Cell header = groupTemplated.HeaderContent;
            // The adapter position is one past the group's global index; it serves as the scroll
            // target and, minus FirstVisiblePosition, as the child index of the header row.
            int headerIndex = itemsSource.GetGlobalIndexForGroup(groupTemplated) + 1;
            var position = (int)headerIndex;

            // MakeVisible only brings the row into view, with no offset.
            if (e.Position == ScrollToPosition.MakeVisible)
            {
                if (e.ShouldAnimate)
                {
                    if (Control != null)
                        Control.SmoothScrollToPosition(position);
                }
                else
                {
                    if (Control != null)
                        Control.SetSelection(position);
                }

                return;
            }

            var height = Control.Height;
            var headerHeight = (int)header.RenderHeight;
            var listViewItemHeight = -1;
            // A RenderHeight of -1 means no header height is known. A header row that is on screen
            // gives its height directly; otherwise the adapter builds the row and it is measured
            // with the list width as upper bound and an open height.
            if (headerHeight == -1)
            {
                var first = Control.FirstVisiblePosition;
                if (first <= headerIndex && headerIndex <= Control.LastVisiblePosition)
                {
                    View view = Control.GetChildAt((int)headerIndex - first);
                    listViewItemHeight = view?.Height ?? 0;
                    headerHeight = listViewItemHeight;
                }
                else
                {

                    var view = Control.Adapter.GetView(position, null, null);
                    view?.Measure(MeasureSpecFactoryFork.MakeMeasureSpec(Control.Width, MeasureSpecMode.AtMost), MeasureSpecFactoryFork.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                    headerHeight = view?.MeasuredHeight ?? 0;
                }
            }

            // This offset from the list top places the header row. Example: an 800 px list and a
            // 100 px header give 350 for Center and 700 for End; Start and any other value give 0.
            var offset = e.Position switch
            {
                ScrollToPosition.Center => height / 2 - headerHeight / 2,
                ScrollToPosition.End => height - headerHeight,
                _ => 0
            };

            if (e.ShouldAnimate)
            {
                if (Control != null)
                    Control.SmoothScrollToPositionFromTop(position, offset);
            }
            else
            {
                if (Control != null)
                    Control.SetSelectionFromTop(position, offset);
            }
        }

        /// <summary>
        /// Helpers for Android measure specs, in which the top two bits hold the mode and the low
        /// 30 bits hold the size.
        /// </summary>
        private static class MeasureSpecFactoryFork
        {

            public static int GetSize(int measureSpec)
            {
                // The mask keeps only the low 30 bits, which hold the size.
                return measureSpec & 0x3FFFFFFF;
            }


            public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
            {
                // Combines the two by adding the mode's value to the size.
                return (size + (int)mode);
            }
        }
    }
}
