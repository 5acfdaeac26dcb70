using SylaLia.V2.Views.Layouts;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    public partial class WidgetView : Frame
    {
        private sealed partial class LessonTemplateLoader
        {
            /// <summary>
            /// Builds one row view for the lesson list. The row binds to its BindingContext, so the
            /// item needs StartTime (read through LocalDateTime) and SubjectName.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new BaseGrid();

                // Row 0 is an 8-unit spacer above the content. All views sit in row 1, which is 16
                // units tall.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(16) });

                // Columns: 2-unit accent bar, 4-unit gap, date, 8-unit bullet column, subject. The
                // Set Column calls below use these indices, so inserting a column shifts every one
                // of them.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var accentBar = new BoxView
                {
                    Color = GetResourceColor("AccentTextColor"),
                    CornerRadius = new CornerRadius(1)
                };
                Grid.SetRow(accentBar, 1);
                Grid.SetColumn(accentBar, 0);
                grid.Children.Add(accentBar);

                var dateLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    TextColor = GetResourceColor("PrimaryTextColor")
                };
                Grid.SetRow(dateLabel, 1);
                Grid.SetColumn(dateLabel, 2);
                // Formats in local time as day plus abbreviated month, so 2024-03-05 shows as "05
                // Mar". The month name follows the current culture.
                dateLabel.SetBinding(Label.TextProperty, new Binding("StartTime.LocalDateTime", BindingMode.OneWay, stringFormat: "{0:dd MMM}"));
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
                Grid.SetRow(subjectLabel, 1);
                Grid.SetColumn(subjectLabel, 4);
                subjectLabel.SetBinding(Label.TextProperty, new Binding("SubjectName", BindingMode.OneWay));
                grid.Children.Add(subjectLabel);

                return grid;
            }

            private static Color GetResourceColor(string key)
            {
                // The cast throws if the key is absent or holds a value that is not a Color.
                return (Color)Application.Current.Resources[key];
            }
        }
    }
}
