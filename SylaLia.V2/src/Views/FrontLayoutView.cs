/*
 * Hosts page content inside a rounded frame with a small grab line, and tracks a main ScrollView
 * or CollectionView so callers can tell whether a swipe up is allowed and how much bottom spacing
 * to add. Everything is wired through bindable properties. Content goes into the frame's inner
 * grid. MainScrollWireUp stores the scroll target and builds ScrollCnx.
 * MainScrollCompensationGridWireUp appends spacer rows to a supplied grid, creating the overlay
 * and translation compensators that the compensation methods resize. IsWiredUp checks that both
 * the grid and a scroll target have been set.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using SylaLia.V2.Views.Layouts;
using ReactiveMarbles.ObservableEvents;
using System.Reactive.Linq;
using System.Reactive;
using ReactiveUI;

namespace SylaLia.V2.Views
{
    /// <summary>
    /// Maps the XAML element body to the Content property.
    /// </summary>
    [ContentProperty("Content")]
    public class FrontLayoutView : RootGrid
    {
        /// <summary>
        /// Each new value is added to row 2 of the frame's inner grid. A null value throws in the
        /// callback.
        /// </summary>
        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(
                "Content",
                typeof(View),
                typeof(FrontLayoutView),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: OnContentChanged);

        public View Content
        {
            get { return GetValue(ContentProperty) as View; }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Accepts only a ScrollView or a CollectionView. Any other value, null included, throws in
        /// the callback.
        /// </summary>
        public static readonly BindableProperty MainScrollWireUpProperty =
            BindableProperty.Create(
                "MainScrollWireUp",
                typeof(View),
                typeof(FrontLayoutView),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneTime,
                propertyChanged: OnMainScrollViewChanged);

        public View MainScrollWireUp
        {
            get { return GetValue(MainScrollWireUpProperty) as View; }
            set { SetValue(MainScrollWireUpProperty, value); }
        }

        /// <summary>
        /// The value must be a BaseGrid. The callback appends the compensation rows to it and
        /// otherwise throws.
        /// </summary>
        public static readonly BindableProperty MainScrollCompensationGridWireUpProperty =
            BindableProperty.Create(
                "MainScrollWireUp",
                typeof(View),
                typeof(FrontLayoutView),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneTime,
                propertyChanged: OnMainScrollGridChanged);

        public View MainScrollCompensationGridWireUp
        {
            get { return GetValue(MainScrollCompensationGridWireUpProperty) as Grid; }
            set { SetValue(MainScrollCompensationGridWireUpProperty, value); }
        }

        /// <summary>
        /// Either returns true or throws, so it never returns false.
        /// </summary>
        public bool IsWiredUp()
        {
            if (_compensationGrid == null)
                throw new ArgumentException("MainScrollGrid misconfiguration");

            if (_scrollView == null && _collectionView == null)
                throw new ArgumentException("MainScrollView misconfiguration");

            return true;
        }

        /// <summary>
        /// Changes are copied to both the background and the border colour of the front frame.
        /// </summary>
        public static readonly BindableProperty LayoutBackgroundColorProperty =
           BindableProperty.Create(
               "LayoutBackgroundColor",
               typeof(Color),
               typeof(FrontLayoutView),
               defaultValue: Color.Transparent,
               defaultBindingMode: BindingMode.OneTime,
               propertyChanged: OnLayoutBackgroundColorPropertyChanged);

        public Color LayoutBackgroundColor
        {
            get { return (Color)GetValue(LayoutBackgroundColorProperty); }
            set { SetValue(LayoutBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Written by the collection view's Scrolled handler and read by SwipeUpCanExecute.
        /// </summary>
        private int _lastVisibleItemIndex = 0;
        private ScrollView _scrollView;
        private CollectionView _collectionView;
        private double _currentCollectionViewScroll;

        /// <summary>
        /// Filled in after ItemsSource is first assigned. The item size stays -1 unless the
        /// first-item sizing strategy finds a laid-out Frame.
        /// </summary>
        private double _collectionViewSpacing;
        private double _collectionViewItemSize;
        /// <summary>
        /// Stays 0 until a source is tracked. It becomes -1 when ItemsSource is not an ICollection.
        /// </summary>
        private int _collectionViewItemsCount;

        private BaseGrid _compensationGrid;

        private View _overlayCompensator;
        private View _translationCompensator;
        /// <summary>
        /// Added in GetCurrentCompensation. It is replaced only when a non-zero baseHeight is
        /// passed.
        /// </summary>
        private double _translationCompensatorBaseHeight;
        private static int _lastItemsThreshold = 5;
        private Frame _frontFrame;
        private BaseGrid _frontLayoutRootGrid;

        /// <summary>
        /// Viewport height minus the translation compensator, or -1 before layout. A viewport of
        /// 800 with a compensator of 100 gives 700.
        /// </summary>
        private double _scrollViewVisibleFrame
        {
            get
            {
                return _scrollView.Height == 0 ? -1 : _scrollView.Height - _translationCompensator.Height;
            }
        }

        /// <summary>
        /// The total scrollable distance, or -1 when the content has no height. Content of 3000 in
        /// an 800 viewport gives 2200.
        /// </summary>
        private double _scrollViewVisibleContentSize
        {
            get
            {
                return _scrollView.ContentSize.Height == 0 ? -1 : _scrollView.ContentSize.Height - _scrollView.Height;
            }
        }

        /// <summary>
        /// Swipe up needs more than 1.5 visible frames of scroll left below the current position.
        /// </summary>
        private double _remainScrollFrameToSwipeUpCanExecute = 1.5;

        /// <summary>
        /// The outer grid has one cell of safe-area height. The inner grid's rows of 12 and 4 plus
        /// the remainder sum to that same height. The grab line sits in the 4-high row, and content
        /// is added to row 2.
        /// </summary>
        public FrontLayoutView()
        {
            DebugName = "FrontLayoutView";

            RowDefinitions.Add(new RowDefinition { Height = LayoutEx.HeightTopSafe });
            ColumnDefinitions.Add(new ColumnDefinition { Width = LayoutEx.Width });

            _frontLayoutRootGrid = new BaseGrid();

            _frontLayoutRootGrid.RowDefinitions.Add(new RowDefinition() { Height = 12 });
            _frontLayoutRootGrid.RowDefinitions.Add(new RowDefinition() { Height = 4 });
            _frontLayoutRootGrid.RowDefinitions.Add(new RowDefinition { Height = LayoutEx.HeightTopSafe - 16 });

            var line = new BoxView
            {
                HorizontalOptions = LayoutOptions.Center,
                CornerRadius = 2,
                WidthRequest = 32,
                Opacity = 0.1,
                Color = Color.Gray
            };

            _frontLayoutRootGrid.Children.Add(line, 0, 1);

            // The colour read here is the default, transparent, because bound values arrive after
            // construction through the change callback.
            _frontFrame = new Frame { CornerRadius = 16, BackgroundColor = LayoutBackgroundColor, BorderColor = LayoutBackgroundColor, Content = _frontLayoutRootGrid };

            Children.Add(_frontFrame, 0, 0);
        }

        /// <summary>
        /// Null until a scroll target is wired. It emits the whole-number vertical offset once
        /// scrolling has been quiet for 10 ms, on the task pool.
        /// </summary>
        public IObservable<int> ScrollCnx { get; set; }

        /// <summary>
        /// Set only on the collection view path, to an empty sequence.
        /// </summary>
        public IObservable<Unit> OverscrolledCnx { get; set; }

        /// <summary>
        /// True when the distance left to the bottom fits within the translation compensator. With
        /// 2200 scrollable, ScrollY 2150 and a compensator of 100, 50 ≤ 100 gives true. It is
        /// always false for a CollectionView.
        /// </summary>
        public bool ScrollInCompensatorZone
        {
            get
            {
                if (_collectionView != null)
                    return false;

                if (_scrollView != null)
                    return _scrollViewVisibleContentSize - _scrollView.ScrollY <= _translationCompensator.Height;

                return false;
            }
        }

        /// <summary>
        /// For a CollectionView, swipe-up is allowed while more than _lastItemsThreshold items
        /// remain past the last visible one. With 40 items and last visible index 30, 40 - 31 = 9
        /// &gt; 5 gives true; at index 35, 4 remain and it gives false. A count that is not tracked
        /// (-1, or 0 for a source that is not observable) gives false.
        /// </summary>
        public bool SwipeUpCanExecute
        {
            get
            {
                if (_collectionView != null)
                    return _collectionViewItemsCount - (_lastVisibleItemIndex + 1) > _lastItemsThreshold;

                if (_scrollView != null)
                {
                    // Guards the division below against a zero frame.
                    if (_scrollViewVisibleFrame == 0)
                        return false;

                    // delta is the scroll distance still left to the bottom, and percent is that
                    // distance as a multiple of the visible frame height.
                    var delta = _scrollViewVisibleContentSize - _scrollView.ScrollY;
                    // With 2200 scrollable, ScrollY 1000 and a frame of 700, 1200 / 700 ≈ 1.71
                    // gives true. At ScrollY 1300, 900 / 700 ≈ 1.29 gives false.
                    var percent = delta / _scrollViewVisibleFrame;
                    return percent > _remainScrollFrameToSwipeUpCanExecute;
                }

                return false;
            }
        }

        /// <summary>
        /// The overlay compensator exists only after the compensation grid is wired, so this must
        /// be called after that.
        /// </summary>
        public void SetOverlayCompensation(double compensation)
        {
            _overlayCompensator.HeightRequest = compensation;
        }

        /// <summary>
        /// Rounds to whole units and writes HeightRequest only before layout (height -1) or when
        /// the change exceeds 1. At height 100, 100.6 rounds to 101, which differs by 1 and is
        /// skipped. 102.4 rounds to 102, which differs by 2 and is applied.
        /// </summary>
        public void SetTranslationCompensation(double compensation, double baseHeight = 0)
        {
            if (baseHeight != 0)
                _translationCompensatorBaseHeight = baseHeight;

            var comp = Math.Round(compensation, 0);

            if (_translationCompensator.Height == -1 || Math.Abs(_translationCompensator.Height - comp) > 1.0)
                _translationCompensator.HeightRequest = comp;
        }

        /// <summary>
        /// Uses the laid-out height, so a just-requested size is reflected only after layout.
        /// </summary>
        public double GetCurrentCompensation()
        {
            return _translationCompensator.Height + _translationCompensatorBaseHeight;
        }

        #region Bindings callbacks

        private static void OnContentChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var cntrl = bindable as FrontLayoutView;

            // Throws when the bindable is not a FrontLayoutView. Otherwise it takes the new value
            // as a View.
            var content = bindable is FrontLayoutView ? newvalue as View : throw new ArgumentException("FrontLayoutView Content misconfiguration");

            if (content == null)
                throw new ArgumentException("FrontLayoutView Content misconfiguration");

            // Nests the content under the grab line in the third inner row.
            cntrl._frontLayoutRootGrid.Children.Add(content, 0, 2);
        }

        private static void OnMainScrollViewChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var cntrl = bindable as FrontLayoutView;

            // Picks the preparation path by the runtime type of the new value.
            if(cntrl != null && newvalue is ScrollView)
            {
                cntrl.SetAndPrepareMainScrollViewAsScrollView((ScrollView) newvalue);
                return;
            }

            if(cntrl != null && newvalue is CollectionView)
            {
                cntrl.SetAndPrepareMainScrollViewAsCollectionView((CollectionView)newvalue);
                return;
            }

            throw new ArgumentException("FrontLayoutView MainScrollView misconfiguration");
        }

        private static void OnMainScrollGridChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var cntrl = bindable as FrontLayoutView;

            if(cntrl != null && newvalue is BaseGrid)
            {
                cntrl.SetAndPrepareMainScrollGrid((BaseGrid)newvalue);
                return;
            }

            throw new ArgumentException("FrontLayoutView MainScrollGrid misconfiguration");
        }

        /// <summary>
        /// Appends, in order, a bottom-margin row, an auto row for the overlay compensator, an
        /// optional safe-area row, and an auto row for the translation compensator. Children are
        /// placed at indices counted from 0, so they line up with the new rows only if the grid
        /// starts with no rows. With a non-zero bottom safe area, the translation compensator lands
        /// in row 3; otherwise in row 2.
        /// </summary>
        private void SetAndPrepareMainScrollGrid(BaseGrid compensationGrid)
        {
            _compensationGrid = compensationGrid;

            var row = 0;

            _compensationGrid.RowDefinitions.Add(new RowDefinition { Height = LayoutEx.DefaultContentBottomMargin });

            var content = new ContentView();

            _compensationGrid.Children.Add(content, 0, row);

            row++;

            _compensationGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            _overlayCompensator = new ContentView();

            _compensationGrid.Children.Add(_overlayCompensator, 0, row);

            row++;

            // The safe-area row is added only on devices that report a bottom inset.
            if (LayoutEx.BottomSafeArea != 0)
            {
                _compensationGrid.RowDefinitions.Add(new RowDefinition { Height = LayoutEx.BottomSafeArea });

                var safeAreaCntrl = new ContentView();

                _compensationGrid.Children.Add(safeAreaCntrl, 0, row);

                row++;
            }

            _compensationGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            _translationCompensator = new ContentView();

            _compensationGrid.Children.Add(_translationCompensator, 0, row);
        }

        private void SetAndPrepareMainScrollViewAsScrollView(ScrollView scrollView)
        {
            _scrollView = scrollView;
            // ScrollY is truncated to an int before the 10 ms throttle keeps only the last value
            // of each burst.
            ScrollCnx = _scrollView.Events().Scrolled
                .Select(a => (int)a.ScrollY)
                .Throttle(TimeSpan.FromMilliseconds(10), RxApp.TaskpoolScheduler);
        }

        private void SetAndPrepareMainScrollViewAsCollectionView(CollectionView collectionView)
        {
            _collectionView = collectionView;

            // Waits for the first ItemsSource change, then 250 ms on the task pool, before reading
            // spacing and counts. Take(1) means a later ItemsSource replacement is not tracked.
            Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                handler => _collectionView.PropertyChanged += handler,
                handler => _collectionView.PropertyChanged -= handler)
                .Select(e => e.EventArgs)
                .Where(p => p.PropertyName.Equals("ItemsSource"))
                .Take(1)
                .Delay(TimeSpan.FromMilliseconds(250), RxApp.TaskpoolScheduler)
                .Subscribe(_ =>
                {
                    _collectionViewSpacing = (_collectionView.ItemsLayout as LinearItemsLayout)?.ItemSpacing ?? 0;

                    // Only observable sources get a count. Other sources leave the count at 0, so
                    // SwipeUpCanExecute stays false.
                    if (_collectionView.ItemsSource is INotifyCollectionChanged ncol)
                    {
                        UpdateCollectionViewParameters();

                        // Re-reads the count after each burst of collection changes, 250 ms after
                        // the last one.
                        Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                            handler => ncol.CollectionChanged += handler,
                            handler => ncol.CollectionChanged -= handler)
                            .Throttle(TimeSpan.FromMilliseconds(250))
                            .Subscribe(b =>
                            {
                                UpdateCollectionViewParameters();
                            });
                    }
                });

            // The fields are set inside Select, before the throttle, so they follow every scroll
            // event, including those the throttle drops.
            ScrollCnx = _collectionView.Events().Scrolled
                .Select(a =>
                {
                    _lastVisibleItemIndex = a.LastVisibleItemIndex;
                    _currentCollectionViewScroll = a.VerticalOffset;
                    return (int)a.VerticalOffset;
                })
                .Throttle(TimeSpan.FromMilliseconds(10), RxApp.TaskpoolScheduler);

            OverscrolledCnx = Observable.Empty<Unit>();
        }

        private void UpdateCollectionViewParameters()
        {
            // The count is -1 when the source cannot report its size.
            _collectionViewItemsCount = (_collectionView.ItemsSource as ICollection)?.Count ?? -1;
            _collectionViewItemSize = -1;

            if (_collectionView.ItemSizingStrategy == ItemSizingStrategy.MeasureFirstItem)
            {
                // Measures the first logical child that is a Frame with a height above -1. The
                // item size stays -1 when none has been laid out yet.
                if (_collectionView.LogicalChildren.FirstOrDefault(c => c is Frame && ((Frame)c).Height > -1) is VisualElement child)
                    _collectionViewItemSize = child.Height;
            }
        }
        #endregion

        #region Bindable Properties functions
        private static void OnLayoutBackgroundColorPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var cntrl = bindable as FrontLayoutView;

            // A non-Color value or a bindable that is not a FrontLayoutView throws.
            if(cntrl == null || !(newvalue is Color))
                throw new ArgumentException("FrontLayoutView LayoutBackgroundColor misconfiguration");

            var color = (Color)newvalue;

            if(cntrl._frontFrame !=null)
            {
                cntrl._frontFrame.BackgroundColor = color;
                cntrl._frontFrame.BorderColor = color;
            }
        }
        #endregion
    }
}
