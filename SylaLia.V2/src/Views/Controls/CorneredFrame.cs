/*
 * Extends Frame with two bindable properties: a per-corner CornerRadiusEx and an integer
 * BorderWidth that defaults to 0. The class only stores these values and does nothing else with
 * them.
 */
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public class CorneredFrame : Frame
    {
        /// <summary>
        /// No default value is passed, so CornerRadiusEx starts as the default CornerRadius, with
        /// all four corners at zero.
        /// </summary>
        public static readonly BindableProperty CornerRadiusExProperty =
            BindableProperty.Create(nameof(CornerRadiusEx), typeof(CornerRadius), typeof(CorneredFrame));

        public CornerRadius CornerRadiusEx
        {
            get => (CornerRadius)GetValue(CornerRadiusExProperty);
            set => SetValue(CornerRadiusExProperty, value);
        }

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(CorneredFrame),0);

        public int BorderWidth
        {
            get => (int)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }
    }
}
