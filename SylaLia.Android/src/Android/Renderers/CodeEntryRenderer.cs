/*
 * Turns an Entry into a digits-only field. On top of the inherited trimmed entry styling, it sets
 * the native input type to numeric and installs a key listener that accepts only 0–9. Both are set
 * when the element is attached and again whenever the element's Keyboard property changes, so a
 * Keyboard value set on the element does not stay in effect.
 */
using Android.Text;
using Android.Text.Method;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using App = Android.App.Application;
using Context = Android.Content.Context;
using Entry = Xamarin.Forms.Entry;
using TextAlignment = Android.Views.TextAlignment;

namespace SylaLia.Android.Renderers
{
    public class CodeEntryRenderer : CustomEntryRenderer
    {
        public CodeEntryRenderer(Context context) : base(context)
        {
        }


        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Runs after the base setup, so these input settings are applied last.
            SetKeyboard();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // The base handler applies the new Keyboard value first. Calling SetKeyboard after it
            // puts the numeric settings back.
            if (e.PropertyName == SylaLia.V2.Views.Controls.CodeEntry.KeyboardProperty.PropertyName)
            {
                SetKeyboard();
            }
        }

        private void SetKeyboard()
        {
            if (Control == null)
            {
                return;
            }
            // Class-number input asks the soft keyboard for its number layout.
            Control.InputType = InputTypes.ClassNumber;
            
#pragma warning disable BL0011
            // The listener rejects any character outside the ten digits, including ones pasted or
            // sent by a hardware keyboard.
            Control.KeyListener = DigitsKeyListener.GetInstance("0123456789");
        }
    }
}
