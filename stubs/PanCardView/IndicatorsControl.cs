// Stand-in for PanCardView.Controls.IndicatorsControl and CircleFrame: one indicator per item of ItemsSource,
// made from ItemTemplate, styled with SelectedIndicatorStyle for SelectedIndex and UnselectedIndicatorStyle for
// the rest, hidden for a single item when HidesForSingleIndicator.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace PanCardView.Controls
{
    public class IndicatorsControl : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(IndicatorsControl),
                propertyChanged: (b, o, n) => ((IndicatorsControl)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(IndicatorsControl),
                propertyChanged: (b, o, n) => ((IndicatorsControl)b).Rebuild());

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(IndicatorsControl), -1,
                propertyChanged: (b, o, n) => ((IndicatorsControl)b).ApplyStyles());

        public static readonly BindableProperty SelectedIndicatorStyleProperty =
            BindableProperty.Create(nameof(SelectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl),
                propertyChanged: (b, o, n) => ((IndicatorsControl)b).ApplyStyles());

        public static readonly BindableProperty UnselectedIndicatorStyleProperty =
            BindableProperty.Create(nameof(UnselectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl),
                propertyChanged: (b, o, n) => ((IndicatorsControl)b).ApplyStyles());

        public static readonly BindableProperty HidesForSingleIndicatorProperty =
            BindableProperty.Create(nameof(HidesForSingleIndicator), typeof(bool), typeof(IndicatorsControl), true,
                propertyChanged: (b, o, n) => ((IndicatorsControl)b).UpdateVisibility());

        /// <summary>
        /// The real control, when this is true, binds itself to the carousel that encloses it for
        /// the selected index and the item count. This stub never reads the value, so ItemsSource
        /// and SelectedIndex must each be bound or set from outside, or no indicators show.
        /// </summary>
        public static readonly BindableProperty UseParentAsBindingContextProperty =
            BindableProperty.Create(nameof(UseParentAsBindingContext), typeof(bool), typeof(IndicatorsControl), true);

        public IndicatorsControl()
        {
            Orientation = StackOrientation.Horizontal;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public Style SelectedIndicatorStyle
        {
            get => (Style)GetValue(SelectedIndicatorStyleProperty);
            set => SetValue(SelectedIndicatorStyleProperty, value);
        }

        public Style UnselectedIndicatorStyle
        {
            get => (Style)GetValue(UnselectedIndicatorStyleProperty);
            set => SetValue(UnselectedIndicatorStyleProperty, value);
        }

        public bool HidesForSingleIndicator
        {
            get => (bool)GetValue(HidesForSingleIndicatorProperty);
            set => SetValue(HidesForSingleIndicatorProperty, value);
        }

        /// <summary>True: the control takes its parent carousel's binding context. Kept as set.</summary>
        public bool UseParentAsBindingContext
        {
            get => (bool)GetValue(UseParentAsBindingContextProperty);
            set => SetValue(UseParentAsBindingContextProperty, value);
        }

        void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldNotify) oldNotify.CollectionChanged -= OnCollectionChanged;
            if (newItems is INotifyCollectionChanged newNotify) newNotify.CollectionChanged += OnCollectionChanged;
            Rebuild();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        void Rebuild()
        {
            Children.Clear();
            var items = ItemsSource?.Cast<object>().ToArray() ?? new object[0];
            foreach (var item in items)
            {
                var view = ItemTemplate?.CreateContent() as View ?? new CircleFrame();
                view.BindingContext = item;
                Children.Add(view);
            }
            ApplyStyles();
            UpdateVisibility();
        }

        void ApplyStyles()
        {
            for (var i = 0; i < Children.Count; i++)
                Children[i].Style = i == SelectedIndex ? SelectedIndicatorStyle : UnselectedIndicatorStyle;
        }

        void UpdateVisibility() => IsVisible = !(HidesForSingleIndicator && Children.Count <= 1);
    }

    /// <summary>A round indicator: Size sets its width, height and corner radius.</summary>
    public class CircleFrame : Frame
    {
        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create(nameof(Size), typeof(double), typeof(CircleFrame), 0.0,
                propertyChanged: (b, o, n) => ((CircleFrame)b).OnSizeChanged((double)n));

        public CircleFrame()
        {
            Padding = 0;
            HasShadow = false;
        }

        public double Size
        {
            get => (double)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        void OnSizeChanged(double size)
        {
            WidthRequest = size;
            HeightRequest = size;
            CornerRadius = (float)(size / 2);
        }
    }
}
