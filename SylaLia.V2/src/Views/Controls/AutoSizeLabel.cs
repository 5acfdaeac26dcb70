/*
 * A single-line label that centres its text vertically and cuts overlong text with a trailing
 * ellipsis, and carries a minimum font size value that defaults to 8.
 */
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public class AutoSizeLabel : Label
    {
        public static readonly BindableProperty MinFontSizeProperty =
            BindableProperty.Create(
                propertyName: "FontSize",
                returnType: typeof(double),
                declaringType: typeof(AutoSizeLabel),
                defaultValue: 8.0,
                defaultBindingMode: BindingMode.OneTime);

        /// <summary>
        /// FontSizeConverter lets XAML give this value as a named size as well as a number.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double MinFontSize
        {
            get => (double) GetValue(MinFontSizeProperty);
            set => SetValue(MinFontSizeProperty, value);
        }

        public AutoSizeLabel()
        {
            MaxLines = 1;
            VerticalTextAlignment = TextAlignment.Center;
            LineBreakMode = LineBreakMode.TailTruncation;
        }
    }
}
