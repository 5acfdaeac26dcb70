/*
 * Renders CustomPicker as a bare text field with a configurable placeholder. When an element is
 * attached, it keeps a typed reference to it in the picker field and writes the placeholder text
 * and color into the native hint. It then replaces the default background with an empty drawable
 * and zeroes the spacing. Later changes to the placeholder text or color rewrite the hint, but
 * only while the picker field is set.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SylaLia.V2.Views.Controls;

namespace SylaLia.Android.Renderers
{
    public class CustomPickerRenderer : Xamarin.Forms.Platform.Android.AppCompat.PickerRenderer
    {
        /// <summary>
        /// Set at each attach. It holds null when the attached Picker is not a CustomPicker.
        /// </summary>
        CustomPicker picker;

        public CustomPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null || Control == null)
                return;

            picker = Element as CustomPicker;

            UpdatePickerPlaceholder();

            // A drawable with a zero-width transparent stroke replaces the native field's default
            // background, which removes its underline.
            var gd = new GradientDrawable();

            gd.SetStroke(0, global::Android.Graphics.Color.Transparent);
            Control.SetBackground(gd);

            ((TextView)Control).SetIncludeFontPadding(false);
            Control.SetBackgroundColor(global::Android.Graphics.Color.Transparent);
            Control.SetPadding(0, 0, 0, 0);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // A null picker means the element is not a CustomPicker, so the placeholder properties
            // are never read.
            if (picker != null)
            {
                if (e.PropertyName == CustomPicker.PlaceholderProperty.PropertyName || e.PropertyName == CustomPicker.PlaceholderColorProperty.PropertyName)
                    UpdatePickerPlaceholder();
            }
        }

        void UpdatePickerPlaceholder()
        {
#pragma warning disable XA0001
            // A null placeholder gives an empty hint, so an earlier hint does not linger.
            Control.Hint = picker.Placeholder ?? string.Empty;
            Control.SetHintTextColor(picker.PlaceholderColor.ToAndroid());
#pragma warning restore XA0001
        }
    }
}
