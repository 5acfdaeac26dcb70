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

        private static Color GetColorResource(string key)
        {
            // The cast throws if the key is absent or the resource is not a Color.
            return (Color)Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds one row template; the labels bind to EventGradeItemVm.FinalGradeRating and
        /// SubjectName, so the row's BindingContext has to carry those properties or the labels
        /// stay empty.
        /// </summary>
        private static View CreateEventGradeItemView()
        {
            var grid = new BaseGrid();
            // Row 0 is an 8-unit gap above the content, so every element sits in row 1 at 16 units
            // high.
            grid.RowDefinitions.Add(new RowDefinition { Height = 8 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 16 });
            // Column 0 is the 2-unit accent bar and column 1 a 4-unit gap; column 3 is an 8-unit
            // slot for the bullet.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 2 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 4 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 8 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var accentBar = new BoxView
            {
                Color = GetColorResource("AccentTextColor"),
                CornerRadius = new CornerRadius(1)
            };
            // The bar fills row 1, so its height follows that row's 16 units, not the text.
            Grid.SetRow(accentBar, 1);
            Grid.SetColumn(accentBar, 0);
            grid.Children.Add(accentBar);

            var ratingLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = GetColorResource("PrimaryTextColor")
            };
            Grid.SetRow(ratingLabel, 1);
            Grid.SetColumn(ratingLabel, 2);
            ratingLabel.SetBinding(Label.TextProperty, new Binding(nameof(EventGradeItemVm.FinalGradeRating), BindingMode.OneWay));
            grid.Children.Add(ratingLabel);

            var bulletLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = GetColorResource("PrimaryTextColor"),
                Text = "•"
            };
            Grid.SetRow(bulletLabel, 1);
            Grid.SetColumn(bulletLabel, 3);
            grid.Children.Add(bulletLabel);

            var subjectLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = GetColorResource("PrimaryTextColor"),
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetRow(subjectLabel, 1);
            Grid.SetColumn(subjectLabel, 4);
            subjectLabel.SetBinding(Label.TextProperty, new Binding(nameof(EventGradeItemVm.SubjectName), BindingMode.OneWay));
            grid.Children.Add(subjectLabel);

            return grid;
        }
    }
}
