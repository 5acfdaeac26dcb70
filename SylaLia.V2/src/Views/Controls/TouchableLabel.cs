/*
 * Wraps a single Label inside a ContentView so that the text can sit in a view that takes input,
 * and exposes the label's look through its own bindable properties. Each property's
 * propertyChanged callback copies the new value onto the inner label. The wrapper's properties are
 * the source and the label only mirrors them. The callbacks fire only when a value changes, so a
 * property left at its default never pushes that default onto the label; the label keeps its own
 * value until the property is set to a different one.
 */
namespace SylaLia.V2.Views.Controls
{
    using Xamarin.Forms;

    public class TouchableLabel : ContentView
    {
        /// <summary>
        /// The OneTime binding mode means a binding applies its source value once. Later changes to
        /// the source do not reach LabelStyle unless it is set directly.
        /// </summary>
        public static readonly BindableProperty LabelStyleProperty = BindableProperty.Create(
           propertyName: nameof(LabelStyle),
           returnType: typeof(Style),
           declaringType: typeof(TouchableLabel),
           defaultValue: null,
           defaultBindingMode: BindingMode.OneTime,
           validateValue: null,
           propertyChanged: (bindable, oldvalue, newvalue) => ((TouchableLabel)bindable).SetLabelStyle((Style)newvalue));

        /// <summary>
        /// The field initializer runs before any constructor or property callback, so this label
        /// exists whenever a setter below is reached.
        /// </summary>
        private readonly Label _label = new Label();

        /// <summary>
        /// Setting Content makes the label the view's only child.
        /// </summary>
        public TouchableLabel()
        {
            Content = _label;
            // This keeps the wrapper in hit-testing, so it can receive touches itself.
            InputTransparent = false;
        }

        public Style LabelStyle
        {
            get { return (Style)GetValue(LabelStyleProperty); }
            set { SetValue(LabelStyleProperty, value); }
        }

        /// <summary>
        /// The style is applied to the inner label, not to the wrapper. Later values in the other
        /// properties here are copied onto the label as well, and a value set directly on the label
        /// takes precedence over the style's setter for the same property.
        /// </summary>
        void SetLabelStyle(Style value)
        {
            if (_label == null)
            {
                return;
            }

            _label.Style = value;
        }

        /// <summary>
        /// The property name is the literal "Text", which matches the nameof form used by the other
        /// properties.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
           propertyName: "Text",
           returnType: typeof(string),
           declaringType: typeof(TouchableLabel),
           defaultValue: null,
           propertyChanged: (bindable, oldVal, newVal) => ((TouchableLabel)bindable).SetText((string)newVal));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        void SetText(string value)
        {
            if (_label == null)
            {
                return;
            }

            _label.Text = value;
        }

        /// <summary>
        /// The default is Color.Black, but it reaches the label only indirectly. Setting TextColor
        /// to Black first fires no callback because the value is unchanged, so the label keeps its
        /// own color until some other color is set.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
           propertyName: nameof(TextColor),
           returnType: typeof(Color),
           declaringType: typeof(TouchableLabel),
           defaultValue: Color.Black,
           propertyChanged: (bindable, oldVal, newVal) => ((TouchableLabel)bindable).SetTextColor((Color)newVal));

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        void SetTextColor(Color value)
        {
            if (_label == null)
            {
                return;
            }

            _label.TextColor = value;
        }

        /// <summary>
        /// The same rule applies to the 12.0 default. For example, setting FontSize to 12.0 on a
        /// new instance leaves the label's own default font size, while setting 14.0 fires the
        /// callback and the label becomes 14.0.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
           propertyName: nameof(FontSize),
           returnType: typeof(double),
           declaringType: typeof(TouchableLabel),
           defaultValue: 12.0,
           propertyChanged: (bindable, oldVal, newVal) => ((TouchableLabel)bindable).SetFontSize((double)newVal));

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        void SetFontSize(double value)
        {
            if (_label == null)
            {
                return;
            }

            _label.FontSize = value;
        }

        /// <summary>
        /// Start is both this default and the usual starting value, so the mismatch described above
        /// has no visible effect for this property.
        /// </summary>
        public static readonly BindableProperty VerticalTextAlignmentProperty = BindableProperty.Create(
           propertyName: nameof(VerticalTextAlignment),
           returnType: typeof(TextAlignment),
           declaringType: typeof(TouchableLabel),
           defaultValue: TextAlignment.Start,
           propertyChanged: (bindable, oldVal, newVal) => ((TouchableLabel)bindable).SetVerticalTextAlignment((TextAlignment)newVal));

        public TextAlignment VerticalTextAlignment
        {
            get { return (TextAlignment)GetValue(VerticalTextAlignmentProperty); }
            set { SetValue(VerticalTextAlignmentProperty, value); }
        }

        void SetVerticalTextAlignment(TextAlignment value)
        {
            if (_label == null)
            {
                return;
            }

            _label.VerticalTextAlignment = value;
        }

        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(
           propertyName: nameof(HorizontalTextAlignment),
           returnType: typeof(TextAlignment),
           declaringType: typeof(TouchableLabel),
           defaultValue: TextAlignment.Start,
           propertyChanged: (bindable, oldVal, newVal) => ((TouchableLabel)bindable).SetHorizontalTextAlignment((TextAlignment)newVal));

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        void SetHorizontalTextAlignment(TextAlignment value)
        {
            if (_label == null)
            {
                return;
            }

            _label.HorizontalTextAlignment = value;
        }
    }
}
