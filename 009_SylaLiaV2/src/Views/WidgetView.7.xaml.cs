using SylaLia.V2.Util;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Layouts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WidgetView : Frame
    {
        /// <summary>
        /// One shared template for every row; the factory runs once per item, so each row gets its
        /// own grid and labels.
        /// </summary>
        private static readonly DataTemplate HomeworkItemTemplate = new DataTemplate(CreateHomeworkItemView);

        public WidgetView()
        {
            InitializeComponent();

            var viewModel = new HomeworkViewModel();

            // Loading starts before the view model becomes the binding context, so the bindings
            // read whatever the view model holds once it is assigned.
            viewModel.LoadHwCommand.Execute(null);

            BindingContext = viewModel;
        }

        private static View CreateHomeworkItemView()
        {
            var grid = new BaseGrid();
            // Row 0 is an 8-unit spacer between items, and every child sits in the 16-unit row 1.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(16) });
            // The columns are a 2-unit marker, a 4-unit gap, the date, an 8-unit bullet column and
            // the subject.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var marker = new BoxView
            {
                Color = GetResourceColor("AccentTextColor"),
                CornerRadius = 1
            };
            Grid.SetRow(marker, 1);
            Grid.SetColumn(marker, 0);
            grid.Children.Add(marker);

            var dateLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = GetResourceColor("PrimaryTextColor")
            };
            // Shows the due date in device local time, as day and short month name in the current
            // culture, for example "05 Mar".
            dateLabel.SetBinding(Label.TextProperty, new Binding("EndTime.LocalDateTime", BindingMode.OneWay, stringFormat: "{0:dd MMM}"));
            Grid.SetRow(dateLabel, 1);
            Grid.SetColumn(dateLabel, 2);
            grid.Children.Add(dateLabel);

            var bulletLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = GetResourceColor("PrimaryTextColor"),
                Text = "•"
            };
            Grid.SetRow(bulletLabel, 1);
            Grid.SetColumn(bulletLabel, 3);
            grid.Children.Add(bulletLabel);

            var subjectLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = GetResourceColor("PrimaryTextColor"),
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            subjectLabel.SetBinding(Label.TextProperty, new Binding("SubjectName", BindingMode.OneWay));
            Grid.SetRow(subjectLabel, 1);
            Grid.SetColumn(subjectLabel, 4);
            grid.Children.Add(subjectLabel);

            return grid;
        }

        private static Color GetResourceColor(string key)
        {
            // Throws if the key is not in the application resources or its value is not a Color.
            return (Color)Application.Current.Resources[key];
        }
    }
}
