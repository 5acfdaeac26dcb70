// Stand-in for PanCardView.CarouselView (built with a CarouselProcessor through x:Arguments) and
// PanCardView.Processors: shows the selected item of ItemsSource through ItemTemplate as its Content and keeps
// SelectedIndex and SelectedItem in step. There is no swipe: a host moves by setting SelectedIndex.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using PanCardView.Processors;
using Xamarin.Forms;

namespace PanCardView.Processors
{
    /// <summary>How the cards move; the stand-in keeps it without drawing.</summary>
    public interface IProcessor
    {
    }

    public class CarouselProcessor : IProcessor
    {
        public double ScaleFactor { get; set; } = 1;
        public double OpacityFactor { get; set; } = 1;
        public double RotationFactor { get; set; }
    }
}

namespace PanCardView
{
    public class CarouselView : ContentView
    {
        /// <summary>
        /// The value is only stored here, and nothing in this stub reads it. The real carousel uses
        /// it to decide whether cards pan sideways or up and down.
        /// </summary>
        public static readonly BindableProperty IsHorizontalOrientationProperty =
            BindableProperty.Create(nameof(IsHorizontalOrientation), typeof(bool), typeof(CarouselView), true);

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselView),
                propertyChanged: (b, o, n) => ((CarouselView)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselView),
                propertyChanged: (b, o, n) => ((CarouselView)b).ShowSelected());

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CarouselView), -1, BindingMode.TwoWay,
                coerceValue: (b, v) => ((CarouselView)b).Coerce((int)v),
                propertyChanged: (b, o, n) => ((CarouselView)b).OnSelectedIndexChanged());

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(CarouselView), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CarouselView)b).OnSelectedItemChanged(n));

        public CarouselView() : this(new CarouselProcessor())
        {
        }

        public CarouselView(IProcessor processor)
        {
            Processor = processor;
        }

        public IProcessor Processor { get; }

        public bool IsHorizontalOrientation
        {
            get => (bool)GetValue(IsHorizontalOrientationProperty);
            set => SetValue(IsHorizontalOrientationProperty, value);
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

        /// <summary>Index of the shown item; -1 when there are no items.</summary>
        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        object[] Items => ItemsSource?.Cast<object>().ToArray() ?? new object[0];

        int Coerce(int index)
        {
            var count = Items.Length;
            if (count == 0) return -1;
            return index < 0 ? 0 : index >= count ? count - 1 : index;
        }

        void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldNotify) oldNotify.CollectionChanged -= OnCollectionChanged;
            if (newItems is INotifyCollectionChanged newNotify) newNotify.CollectionChanged += OnCollectionChanged;
            Reselect();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Reselect();

        // Keeps the selected item when it is still there, else clamps the index into the new items.
        void Reselect()
        {
            var items = Items;
            var keep = SelectedItem == null ? -1 : System.Array.IndexOf(items, SelectedItem);
            var index = keep >= 0 ? keep : SelectedIndex;
            SetValue(SelectedIndexProperty, Coerce(index));
            OnSelectedIndexChanged();
        }

        void OnSelectedIndexChanged()
        {
            var items = Items;
            var index = SelectedIndex;
            SelectedItem = index >= 0 && index < items.Length ? items[index] : null;
            ShowSelected();
        }

        void OnSelectedItemChanged(object item)
        {
            var index = System.Array.IndexOf(Items, item);
            if (index >= 0 && index != SelectedIndex) SelectedIndex = index;
        }

        object shownItem;
        DataTemplate shownTemplate;

        void ShowSelected()
        {
            var item = SelectedItem;
            if (Content != null && Equals(shownItem, item) && shownTemplate == ItemTemplate) return;
            shownItem = item;
            shownTemplate = ItemTemplate;
            var template = ItemTemplate is DataTemplateSelector selector && item != null ? selector.SelectTemplate(item, this) : ItemTemplate;
            if (item == null || template == null)
            {
                Content = null;
                return;
            }
            var view = (View)template.CreateContent();
            view.BindingContext = item;
            Content = view;
        }
    }
}
