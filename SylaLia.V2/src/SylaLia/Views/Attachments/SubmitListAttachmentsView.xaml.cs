/*
 * Grid-based view that loads its compiled XAML layout on construction and exposes a bindable Color
 * value.
 */
using SylaLia.V2.Views.Fabs;
using SylaLia.V2.Views.Layouts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.Views.Attachments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmitListAttachmentsView : BaseGrid
    {
        /// <summary>
        /// Bindings to Color default to OneTime, so the source value is applied once rather than
        /// tracked; unset, it stays Color.Default.
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(
            propertyName: "Color",
            returnType: typeof(Color),
            declaringType: typeof(FabControlBase),
            defaultValue: Color.Default,
            defaultBindingMode: BindingMode.OneTime);
        public Color Color
        {
            set { base.SetValue(ColorProperty, value); }
            get { return (Color)GetValue(ColorProperty); }
        }

        public SubmitListAttachmentsView()
        {
            // Loads the compiled XAML; named elements from the layout are usable only after this
            // call.
            InitializeComponent();
        }
    }
}
