/*
 * Draws a segmented picker inside a Frame. Each element of Items becomes a tappable centered label
 * in its own equal-width column, and a white rounded box behind the labels marks the selection.
 * Invalidate builds the grid once the control has a positive size, and again when Items is
 * replaced after that. A tap finds the item's index and slides the highlight there, then writes
 * SelectedIndex, whose two-way change callback starts the same animation. The building and
 * animating steps share the titles array and the Selection view.
 */
using Campus.Common.SharedHelpers.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class Selector : Frame
    {
        /// <summary>
        /// This is static, so every Selector shares it. It sets the column gap, the top and bottom
        /// inset of the highlight, and the extra step added per index when the highlight moves.
        /// </summary>
        public static double Spacing = 3;

        /// <summary>
        /// Bound one-time, so only the first value is used; Invalidate and AnimateSelection apply
        /// it.
        /// </summary>
        public static readonly BindableProperty SelectedTitleColorProperty =
            BindableProperty.Create(nameof(SelectedTitleColor), typeof(Color), typeof(Selector), defaultBindingMode: BindingMode.OneTime);

        public static readonly BindableProperty UnselectedTitleColorProperty =
            BindableProperty.Create(nameof(UnselectedTitleColor), typeof(Color), typeof(Selector), defaultBindingMode: BindingMode.OneTime);

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(Selector), defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnSelectedChanged);

        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create(nameof(Items), typeof(object[]), typeof(Selector), defaultBindingMode: BindingMode.OneWay, propertyChanged: OnItemsChanged);

        public Color SelectedTitleColor
        {
            get => (Color) GetValue(SelectedTitleColorProperty);
            set => SetValue(SelectedTitleColorProperty, value);
        }

        public Color UnselectedTitleColor
        {
            get => (Color) GetValue(UnselectedTitleColorProperty);
            set => SetValue(UnselectedTitleColorProperty, value);
        }

        public int SelectedIndex
        {
            get => (int) GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public Object[] Items
        {
            get => (Object[]) GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        private Label[] titles;

        private View Selection { get; set; }

        #region Methods

        /// <summary>
        /// A negative index leaves the highlight and colors as they are. The animation is not
        /// awaited, so this callback returns at the animation's first await.
        /// </summary>
        private static void OnSelectedChanged(object bindable, object oldValue, object newValue)
        {
            if (!(bindable is Selector selector))
            {
                throw new InvalidOperationException("Selector SelectedIndexProperty misconfiguration");
            }

            var oldIndex = (int)oldValue;
            var newIndex = (int)newValue;

            if (newIndex < 0)
            {
                return;
            }

            selector.AnimateSelection(oldIndex, newIndex);
        }

        private static void OnItemsChanged(object bindable, object oldValue, object newValue)
        {
            if (!(bindable is Selector selector))
            {
                throw new InvalidOperationException("Selector ItemsProperty misconfiguration");
            }

            // A null or non-array value keeps the old grid. Before a positive size exists nothing
            // is built here, and OnSizeAllocated builds it later.
            if(!(newValue is object[]))
            {
                return;
            }

            if (selector.Width > 0 && selector.Height > 0)
            {
                selector.Invalidate();
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width <= 0 || height <= 0)
            {
                return;
            }

            // The grid is built only while Selection, which only Invalidate assigns, is still
            // default. Later resizes keep the grid.
            if (Selection.IsDefault())
            {
                Invalidate();
            }
        }

        private void Invalidate()
        {
            if (Items.IsNullOrEmpty())
            {
                return;
            }

            var itemCount = Items.Length;
            // This scales the corner radius to the shorter highlight. With Height 40 and Spacing
            // 3, the rate is (40 - 6) / 40 = 0.85, so a radius of 20 becomes 17.
            var rate = (Height - Spacing * 2) / Height;

            Selection = new BoxView
            {
                Color = Color.White,
                CornerRadius = CornerRadius * rate
            };

            var grid = new Grid
            {
                ColumnSpacing = Spacing,
                RowSpacing = 0,
            };

            grid.RowDefinitions.Add(new RowDefinition { Height = Spacing });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = Spacing });
            // The zero-width edge columns still get ColumnSpacing beside them, which gives a
            // Spacing inset left and right. Item i sits in column 1 + i.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 0 });
            // Added before the labels so it draws beneath them; after this it moves only by
            // TranslationX.
            grid.Children.Add(Selection, 1, 1);

            for (int i = 0; i < itemCount; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.Children.Add(CreateViewFor(Items[i]), 1 + i, 1);
            }

            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 0 });
            Content = grid;
            // Skipping the highlight, the first child, makes titles[i] the label for Items[i].
            titles = grid.Children.Skip(1).Select(x => x as Label).ToArray();
            // Places the highlight on the current index once the grid gives it a size.
            Selection.SizeChanged += (s, e) => ((View)s).TranslationX =
                SelectedIndex > 0 && SelectedIndex < titles.Length ? (((View)s).Width + Spacing) * SelectedIndex : 0;
            if (SelectedIndex >= 0 && SelectedIndex < titles.Length)
            {
                titles[SelectedIndex].TextColor = SelectedTitleColor;
            }
        }

        /// <summary>
        /// The tap captures the item, not its index, so SetSelection looks the index up again.
        /// </summary>
        private View CreateViewFor(object item)
        {
            var label = new Label
            {
                TextColor = UnselectedTitleColor,
                Text = item.ToString(),
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            var gesture = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(() => SetSelection(item))
            };

            label.GestureRecognizers.Add(gesture);

            return label;
        }

        private void SetSelection(object item)
        {
            if (Items.IsNullOrEmpty())
            {
                return;
            }

            // IndexOf uses Equals, so when Items holds duplicates the first match wins.
            var newIndex = Array.IndexOf(Items, item);

            // 동작 순서 중요 : Animation -> Set Value
            AnimateSelection(SelectedIndex, newIndex);
            
            // Tapping the current item skips the move but still reapplies the title colors.
            if (SelectedIndex == newIndex)
            {
                return;
            }

            // Writing this fires OnSelectedChanged, which starts AnimateSelection again with the
            // same two indexes.
            SelectedIndex = newIndex;
        }

        private async Task AnimateSelection(int oldIndex, int newIndex)
        {
            if (!(Content is Grid))
            {
                return;
            }

            if (oldIndex != newIndex)
            {
                // The move and the pulse both last 150 ms, and the pulse shrinks to 0.6 and grows
                // back in 75 ms each. With a width of 60, Spacing 3 and index 2, the target is
                // 126.
                await Task.WhenAll(
                    Selection.TranslateTo((Selection.Width + Spacing) * newIndex, 0, 150),
                    Task.Run(async () =>
                    {
                        await Selection.ScaleTo(0.6, 75);
                        await Selection.ScaleTo(1, 75);
                    })
                );
            }

            // Indexes outside titles are skipped. The new title is colored last.
            if (oldIndex >= 0 && oldIndex < titles.Length) titles[oldIndex].TextColor = UnselectedTitleColor;
            if (newIndex >= 0 && newIndex < titles.Length) titles[newIndex].TextColor = SelectedTitleColor;
        }
        #endregion
    }
}
