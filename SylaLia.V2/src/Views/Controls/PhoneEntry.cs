/*
 * Declares a phone-number input view whose look and inputs are bindable properties, and whose
 * outputs (the detected country, its flag and a validity flag) are OneWayToSource properties that
 * push values back to the bound view model. GetFormattedNumber does the main work. It reduces the
 * typed text to its clear form through the PhoneNumberUtil set on the view, asks that util for a
 * country using CountryPreferred, and builds a typed mask plus a full-mask preview, updating the
 * output properties on the way. The constructor decides once whether the platform can draw the
 * generic flag glyphs, and GetFormattedNumber drops those glyphs when it cannot. PhoneNumberUtil
 * must be set before formatting does anything more than echo the text.
 */
using SylaLia.V2.Services.PlatformServices;
using SylaLia.Plugin.PhoneNumber;
using System;
using System.IO;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public class PhoneEntry : View
    {
        /// <summary>
        /// Set once in the constructor and read by GetFormattedNumber; when false, the two generic
        /// flag code points used there are replaced by null instead of being shown.
        /// </summary>
        private readonly bool hasDefaultFlagGlyph;

        public PhoneEntry()
        {
            // Fixes left-to-right layout whatever direction the parent would pass down, so the
            // number and its mask keep their order inside right-to-left pages.
            FlowDirection = FlowDirection.LeftToRight;

            // Android must check that flags are displayed correctly
            if (Device.RuntimePlatform == Device.Android)
            {
                // Resolved from the composition root only on Android; the service is asked whether
                // the device font can draw the code point that FlagDetected also uses as its
                // default value.
                var localeService = CompositionRoot.Resolve<IPlatformLocaleService>();

                hasDefaultFlagGlyph = localeService.HasGlyph("\U0001F3F3");
            }
            else
            {
                // Other platforms are assumed to draw both generic flag glyphs.
                hasDefaultFlagGlyph = true;
            }

        }

        /// <summary>
        /// FontSizeConverter lets XAML give named sizes as well as numbers; the default is 14.
        /// </summary>
        [Xamarin.Forms.TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        /// <summary>
        /// Output only: PhoneNumberProperty is OneWayToSource, so the control writes this value to
        /// its binding source and does not take changes from it.
        /// </summary>
        public string PhoneNumber
        {
            get => (string)GetValue(PhoneNumberProperty);
            set => SetValue(PhoneNumberProperty, value);
        }

        /// <summary>
        /// Input counterpart of PhoneNumber; its property uses the default OneWay mode, so a bound
        /// source can push a number into the control.
        /// </summary>
        public string PhoneNumberSetter
        {
            get => (string)GetValue(PhoneNumberSetterProperty);
            set => SetValue(PhoneNumberSetterProperty, value);
        }

        public Xamarin.Forms.Color TextColor
        {
            get => (Xamarin.Forms.Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public Xamarin.Forms.Color PlaceholderColor
        {
            get => (Xamarin.Forms.Color)GetValue(PlaceholderColorProperty);
            set => SetValue(PlaceholderColorProperty, value);
        }

        public System.Windows.Input.ICommand ReturnCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(ReturnCommandProperty);
            set => SetValue(ReturnCommandProperty, value);
        }

        public object ReturnCommandParameter
        {
            get => GetValue(ReturnCommandParameterProperty);
            set => SetValue(ReturnCommandParameterProperty, value);
        }

        public System.Windows.Input.ICommand CodeSelectionCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(CodeSelectionCommandProperty);
            set => SetValue(CodeSelectionCommandProperty, value);
        }

        /// <summary>
        /// Passed to PhoneNumberUtil.GetCountry together with the clear number each time
        /// GetFormattedNumber runs.
        /// </summary>
        public CountryCode CountryPreferred
        {
            get => (CountryCode)GetValue(CountryPreferredProperty);
            set => SetValue(CountryPreferredProperty, value);
        }

        /// <summary>
        /// FlagDetected, CountryDetected and PhoneNumberIsValid are written by GetFormattedNumber
        /// and pushed to their sources (OneWayToSource), so values coming from a binding source do
        /// not flow in.
        /// </summary>
        public string FlagDetected
        {
            get => (string)GetValue(FlagDetectedProperty);
            set => SetValue(FlagDetectedProperty, value);
        }

        public CountryCode CountryDetected
        {
            get => (CountryCode)GetValue(CountryDetectedProperty);
            set => SetValue(CountryDetectedProperty, value);
        }

        /// <summary>
        /// When null, GetFormattedNumber returns the text unchanged and GetClearNumber returns an
        /// empty string.
        /// </summary>
        public PhoneNumberUtil PhoneNumberUtil
        {
            get => (PhoneNumberUtil)GetValue(PhoneNumberUtilProperty);
            set => SetValue(PhoneNumberUtilProperty, value);
        }

        public bool PhoneNumberIsValid
        {
            get => (bool)GetValue(PhoneNumberIsValidProperty);
            set => SetValue(PhoneNumberIsValidProperty, value);
        }

        /// <summary>
        /// FontSize, PhoneNumberSetter and the command properties use the default OneWay mode.
        /// TextColor, Placeholder and PlaceholderColor are OneTime, so later source changes are
        /// ignored. PhoneNumber, CountryDetected, FlagDetected and PhoneNumberIsValid are
        /// OneWayToSource outputs. Placeholder's default is the literal text "PhoneNumber".
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(PhoneEntry), 14.0);

        /// <summary>
        /// Text color property.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Xamarin.Forms.Color), typeof(PhoneEntry), Xamarin.Forms.Color.Black, BindingMode.OneTime);

        /// <summary>
        /// Placeholder property.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create("Placeholder", typeof(string), typeof(PhoneEntry), "PhoneNumber", BindingMode.OneTime);

        /// <summary>
        /// Placeholder color property.
        /// </summary>
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create("PlaceholderColor", typeof(Xamarin.Forms.Color), typeof(PhoneEntry), Xamarin.Forms.Color.Gray, BindingMode.OneTime);

        /// <summary>
        /// Phone number property.
        /// </summary>
        public static readonly BindableProperty PhoneNumberProperty = BindableProperty.Create("PhoneNumber", typeof(string), typeof(PhoneEntry), default(string), BindingMode.OneWayToSource);

        /// <summary>
        /// Phone number setter property.
        /// </summary>
        public static readonly BindableProperty PhoneNumberSetterProperty = BindableProperty.Create("PhoneNumberSetter", typeof(string), typeof(PhoneEntry), default(string));

        /// <summary>
        /// Return command property.
        /// </summary>
        public static readonly BindableProperty ReturnCommandProperty = BindableProperty.Create("ReturnCommand", typeof(System.Windows.Input.ICommand), typeof(PhoneEntry), default(System.Windows.Input.ICommand));

        /// <summary>
        /// Return command parameter property.
        /// </summary>
        public static readonly BindableProperty ReturnCommandParameterProperty = BindableProperty.Create("ReturnCommandParameter", typeof(object), typeof(PhoneEntry), default(object));

        /// <summary>
        /// Country code selection command property.
        /// </summary>
        public static readonly BindableProperty CodeSelectionCommandProperty = BindableProperty.Create("CodeSelectionCommand", typeof(System.Windows.Input.ICommand), typeof(PhoneEntry), default(System.Windows.Input.ICommand));

        /// <summary>
        /// Country property.
        /// </summary>
        public static readonly BindableProperty CountryPreferredProperty = BindableProperty.Create("CountryPreferred", typeof(CountryCode), typeof(PhoneEntry), default(CountryCode));
        
        /// <summary>
        /// Country property.
        /// </summary>
        public static readonly BindableProperty CountryDetectedProperty = BindableProperty.Create("CountryDetected", typeof(CountryCode), typeof(PhoneEntry), default(CountryCode), BindingMode.OneWayToSource);

        /// <summary>
        /// Flag detected property.
        /// </summary>
        public static readonly BindableProperty FlagDetectedProperty = BindableProperty.Create("FlagDetected", typeof(string), typeof(PhoneEntry), "\U0001F3F3", BindingMode.OneWayToSource);
        
        /// <summary>
        /// Phone number util property.
        /// </summary>
        public static readonly BindableProperty PhoneNumberUtilProperty = BindableProperty.Create("PhoneNumberUtil", typeof(PhoneNumberUtil), typeof(PhoneEntry), default(PhoneNumberUtil));

        /// <summary>
        /// Phone Number Is Valid property.
        /// </summary>
        public static readonly BindableProperty PhoneNumberIsValidProperty = BindableProperty.Create("PhoneNumberIsValid", typeof(bool), typeof(PhoneEntry), false, BindingMode.OneWayToSource);

        /// <summary>
        /// This method sends <see cref="PhoneEntry.ReturnCommand"/>.
        /// </summary>
        public void SendReturn()
        {
            // IsEnabled is checked first so a disabled control never fires the command; the same
            // parameter goes to both CanExecute and Execute.
            if (!IsEnabled || this.ReturnCommand == null || !this.ReturnCommand.CanExecute(this.ReturnCommandParameter))
            {
                // Return if command is not set or can not execute
                return;
            }

            this.ReturnCommand.Execute(this.ReturnCommandParameter);
        }

        /// <summary>
        /// Gets the formatted phone number.
        /// </summary>
        /// <returns>The formatted number.</returns>
        /// <param name="text">Text.</param>
        public (string clear, string formatted, string mask) GetFormattedNumber(string text)
        {
            // Read once into a local so every step below uses the same util instance.
            PhoneNumberUtil formater = PhoneNumberUtil;

            if (text == null)
            {
                text = string.Empty;
            }

            // Without a util nothing is parsed, the output properties keep their previous values,
            // and the raw text (or empty for null) is returned for all three parts.
            if (formater == null)
            {
                return (text, text, text);
            }

            // The clear text is the single input for the country detection, masking and validation
            // steps below.
            var clearText = GetClearNumber(text);

            // Setting detected country property for binding need
            var country = CountryDetected = formater.GetCountry(clearText, CountryPreferred, true);

            // maskText is what PhoneToMask makes of the clear number; the preview below treats it
            // as a prefix of fullMask, the country's complete pattern.
            var maskText = country.PhoneToMask(clearText, true);
            var fullMask = country.FullMask;
            // set number status
            PhoneNumberIsValid = formater.NumberIsValid(clearText, maskText, fullMask);

            // A country flagged as default keeps its own Flag only up to 4 clear characters; from
            // 5 on, e.g. "12345", the \U0001F3F4 glyph is used instead, which differs from the
            // FlagDetected default.
            var flag = country.IsDefault && clearText.Length > 4 ? "\U0001F3F4" : country.Flag;

            // Where the constructor found the glyph missing, both generic glyphs become null so no
            // undrawable character reaches FlagDetected; real country flags pass through
            // unchanged.
            if (hasDefaultFlagGlyph == false)
            {
                if (flag == "\U0001F3F4" || flag == "\U0001F3F3")
                {
                    flag = null;
                }
            }

            FlagDetected = flag;

            // Builds a preview from the typed mask followed by the untyped tail of fullMask, with
            // each MaskChar shown as '‒'. For example, with a 6-character maskText and a
            // 17-character fullMask, the last 11 characters of fullMask are appended. The preview
            // is empty for a default mask, for a maskText of at most one character, or when
            // maskText is longer than fullMask.
            var resultMask = country?.IsDefaultMask == false
                && fullMask?.Length >= maskText?.Length
                && maskText.Length > 1
            ? $"{maskText}{fullMask.Substring(maskText.Length, fullMask.Length - maskText.Length).Replace(formater.MaskChar, '‒')}"
            : string.Empty;

            // The tuple carries the clear text, the preview as "formatted" and maskText as "mask";
            // null clear or mask text becomes empty.
            return (clearText ?? string.Empty, resultMask, maskText ?? string.Empty);
        }

        /// <summary>
        /// Gets the clear number.
        /// </summary>
        /// <returns>The clear number.</returns>
        /// <param name="text">Text.</param>
        public string GetClearNumber(string text) => PhoneNumberUtil?.GetClearNumber(text) ?? string.Empty;

    }
}
