/*
 * Extends ListView with a floating header view that stands in for the current group's header.
 * SendHeaderStateChanged raises HeaderStateChanged. The handler attached in the constructor then
 * binds StickyHeaderWireUp to the group from ItemsSource, shows or hides it, and shifts it upward
 * as the next header arrives. ScrollToGroupHeader raises an event on Android and calls ScrollTo
 * elsewhere.
 */
using System;
using System.Collections;
using Campus.Common.SharedHelpers.Extensions;
using ReactiveUI;
using System.Reactive;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public class StickyHeaderListView : ListView
    {
        public event EventHandler<HeaderStateChangedEventArgs> HeaderStateChanged;

        public ReactiveCommand<Unit, Unit> ScrolledToBottomCommand
        {
            get => (ReactiveCommand<Unit, Unit>)GetValue(ScrolledToBottomCommandProperty);
            set => SetValue(ScrolledToBottomCommandProperty, value);
        }

        public static readonly BindableProperty ScrolledToBottomCommandProperty =
            BindableProperty.Create(nameof(ScrolledToBottomCommand), typeof(ReactiveCommand<Unit, Unit>), typeof(StickyHeaderListView), null, BindingMode.OneWay);

        public static readonly BindableProperty StickyHeaderWireUpProperty =
            BindableProperty.Create(nameof(StickyHeaderWireUp), typeof(View), typeof(StickyHeaderListView), null, BindingMode.OneTime, propertyChanged: OnStickyHeaderChanged);

        public View StickyHeaderWireUp
        {
            get => GetValue(StickyHeaderWireUpProperty) as View;
            set => SetValue(StickyHeaderWireUpProperty, value);
        }

        public event EventHandler<ScrollToListViewHeaderRequestedEventArgs> ScrollToGroupHeaderRequested;

        #region Methods

        /// <summary>
        /// The header starts hidden and becomes visible only when a state with Stick set arrives.
        /// </summary>
        private static void OnStickyHeaderChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (newvalue is View core)
            {
                core.IsVisible = false;
            }
        }

        public void SendHeaderStateChanged(HeaderStateChangedEventArgs args)
        {
            HeaderStateChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Android gets the request as an event, without the item. Other platforms always scroll to
        /// Start and ignore the position argument.
        /// </summary>
        public void ScrollToGroupHeader(object item, object group, ScrollToPosition position, bool shouldAnimate = false)
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                ScrollToGroupHeaderRequested?.Invoke(this, new ScrollToListViewHeaderRequestedEventArgs(group, position, shouldAnimate));
            }
            else
            {
                ScrollTo(item, group, ScrollToPosition.Start, shouldAnimate);
            }
        }

        #endregion

        public StickyHeaderListView(ListViewCachingStrategy strategy) : base(strategy)
        {
            HeaderStateChanged += (_, args) =>
            {
                if (StickyHeaderWireUp.IsDefault())
                    return;

                object newStickyGroup = null;
                double nextHeaderToEdgeDistance = 0;

                if (args.Stick)
                {
                    // ItemsSource must be an IList so GroupIndex can index it. Otherwise the
                    // update is dropped and the header stays as it was.
                    if (!(ItemsSource is IList groups))
                        return;

                    newStickyGroup = groups[args.GroupIndex];
                    // With a header height of 40, a distance of 25 gives -15, which pushes the
                    // header up by 15. A distance of 50 gives 0.
                    nextHeaderToEdgeDistance = args.NextHeaderToEdgeDistance > 0
                                                ? -Math.Max(0, StickyHeaderWireUp.Height - args.NextHeaderToEdgeDistance)
                                                : 0;
                }

                // When unsticking, the context is null, the header is hidden and the translation
                // returns to 0.
                StickyHeaderWireUp.BindingContext = newStickyGroup;
                StickyHeaderWireUp.IsVisible = args.Stick;
                StickyHeaderWireUp.TranslationY = nextHeaderToEdgeDistance;
            };
        }
    }
}
