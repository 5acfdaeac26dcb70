using SylaLia.V2.Views.Layouts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  [XamlFilePathAttribute("Views/SeparatedViews/WidgetView.xaml")]
  public partial class WidgetView : Frame
  {
    private sealed partial class lf
    {
      /// <summary>
      /// Each call builds a new, separate element tree, so no views are shared between tiles.
      /// </summary>
      internal object LoadDataTemplate()
      {
        var __rootView = new BaseGrid();
        // Row 0 is an empty 8-unit top gap. All content sits in the 16-unit row 1.
        __rootView.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8) });
        __rootView.RowDefinitions.Add(new RowDefinition { Height = new GridLength(16) });
        // Columns are: 2-unit accent bar, 4-unit gap, date, 8-unit bullet slot, subject. The
        // column indexes used below depend on this order.
        __rootView.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2) });
        __rootView.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4) });
        __rootView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        __rootView.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
        __rootView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var accentBar = new BoxView
        {
          Color        = GetResourceColor("AccentTextColor"),
          CornerRadius = new CornerRadius(1),
        };
        Grid.SetRow(accentBar, 1);
        Grid.SetColumn(accentBar, 0);
        __rootView.Children.Add(accentBar);

        var dateLabel = new Label
        {
          VerticalTextAlignment = TextAlignment.Center,
          FontSize              = 12,
          TextColor             = GetResourceColor("PrimaryTextColor"),
        };
        Grid.SetRow(dateLabel, 1);
        Grid.SetColumn(dateLabel, 2);
        // The date is converted to the device's local time before formatting. For example, a start
        // on the fifth of March shows as "05 Mar", with the month abbreviation taken from the
        // current culture.
        dateLabel.SetBinding(Label.TextProperty, new Binding("StartTime.LocalDateTime", BindingMode.OneWay, stringFormat: "{0:dd MMM}"));
        __rootView.Children.Add(dateLabel);

        var separatorLabel = new Label
        {
          VerticalTextAlignment   = TextAlignment.Center,
          HorizontalTextAlignment = TextAlignment.Center,
          FontSize                = 12,
          TextColor               = GetResourceColor("PrimaryTextColor"),
          Text                    = "•",
        };
        Grid.SetRow(separatorLabel, 1);
        // Column 3 is the fixed 8-unit slot, so the bullet is centred between the date and the
        // subject.
        Grid.SetColumn(separatorLabel, 3);
        __rootView.Children.Add(separatorLabel);

        var subjectLabel = new Label
        {
          VerticalTextAlignment = TextAlignment.Center,
          FontSize              = 12,
          TextColor             = GetResourceColor("PrimaryTextColor"),
          MaxLines              = 1,
          LineBreakMode         = LineBreakMode.TailTruncation,
        };
        Grid.SetRow(subjectLabel, 1);
        Grid.SetColumn(subjectLabel, 4);
        subjectLabel.SetBinding(Label.TextProperty, new Binding("SubjectName", BindingMode.OneWay));
        __rootView.Children.Add(subjectLabel);

        return __rootView;
      }

      private static Color GetResourceColor(string key)
      {
        // The resource must exist under this key and hold a Color, or the indexer or the cast
        // throws. Application.Current must also be set before any template is built.
        return (Color)Application.Current.Resources[key];
      }
    }
  }
}
