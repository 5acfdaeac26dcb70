using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    /// <summary>
    /// Header of the video-conference page: the lesson's subject in TextColor, which the page
    /// animates when the call connects, and the button that leaves the call.
    /// </summary>
    public class VcsHeaderView : ContentView
    {
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor),
            typeof(Color),
            typeof(VcsHeaderView),
            Color.Default,
            propertyChanged: (b, o, n) => ((VcsHeaderView)b).titleLabel.TextColor = (Color)n);

        readonly Label titleLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation
        };

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public VcsHeaderView()
        {
            titleLabel.SetBinding(Label.TextProperty, "Item.SubjectName", BindingMode.OneWay);
            // Leaving the call asks first (LessonVcsVm.LeaveCommand).
            var leaveButton = new Controls.TouchableIconControlLight { IconGlyph = SylaLia.Plugin.IconFont.CampusIcon.LeaveCircuit, HorizontalOptions = LayoutOptions.Start };
            leaveButton.SetBinding(Controls.TouchableIconControlLight.ItemCommandProperty, "LeaveCommand", BindingMode.OneWay);
            Content = new Grid { Children = { titleLabel, leaveButton } };
        }
    }
}
