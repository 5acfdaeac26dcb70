using System.Collections.Generic;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Layouts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WidgetView : Frame
    {
        public WidgetView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Header layout: 2-wide accent bar, 4-wide gap, then the type label filling the rest, in a
        /// 16-high row below an 8-high spacer.
        /// </summary>
        private DataTemplate CreateWidgetTypeTemplate()
        {
            // This runs on each instantiation, so a missing resource key throws then, not here.
            return new DataTemplate(() =>
            {
                var grid = new BaseGrid();
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(16) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // Radius 1 is half the 2-unit column width, so the bar's ends are fully rounded.
                var marker = new BoxView
                {
                    Color = (Color)FindResource("AttentionColor"),
                    CornerRadius = new CornerRadius(1)
                };
                Grid.SetRow(marker, 1);
                Grid.SetColumn(marker, 0);
                grid.Children.Add(marker);

                var label = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    TextColor = (Color)FindResource("PrimaryTextColor")
                };
                Grid.SetRow(label, 1);
                Grid.SetColumn(label, 2);
                label.SetBinding(Label.TextProperty, new Binding(nameof(IWidgetItem.WidgetType), stringFormat: "{0}"));
                grid.Children.Add(label);

                return grid;
            });
        }

        /// <summary>
        /// Keys on this view win over application-wide ones; a key in neither throws.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
