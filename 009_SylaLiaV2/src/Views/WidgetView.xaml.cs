using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WidgetView : Frame
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(DataSourceView));
        public static readonly BindableProperty WidgetContentProperty = BindableProperty.Create(nameof(WidgetContent), typeof(View), typeof(DataSourceView));


        /// <summary>
        /// Bindings and XAML set TitleProperty directly, bypassing this setter, so the accessors
        /// must do nothing beyond GetValue and SetValue.
        /// </summary>
        public string Title
        {
            get => GetValue(TitleProperty) as string;
            set => SetValue(TitleProperty, value);
        }

        public View WidgetContent
        {
            // Returns null while nothing is set, because the property was created without a
            // default value.
            get => GetValue(WidgetContentProperty) as View;
            set => SetValue(WidgetContentProperty, value);
        }

        public WidgetView()
        {
            InitializeComponent();
        }
    }
}
