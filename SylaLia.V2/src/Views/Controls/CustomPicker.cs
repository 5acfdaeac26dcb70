/*
 * Adds placeholder text and placeholder colour properties to Picker, and the class only stores
 * them. Both properties default to one-time binding, so a bound value is read once and later
 * source changes are ignored. The text defaults to empty and the colour to gray.
 */
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public class CustomPicker : Picker
    {
        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(string), string.Empty, BindingMode.OneTime);

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public static readonly BindableProperty PlaceholderColorProperty =
            BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(CustomPicker), Color.Gray, BindingMode.OneTime);

        public Color PlaceholderColor
        {
            get => (Color)GetValue(PlaceholderColorProperty);
            set => SetValue(PlaceholderColorProperty, value);
        }
    }
}
