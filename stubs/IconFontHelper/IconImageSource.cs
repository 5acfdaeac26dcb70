// Stand-in for the IconFontHelper package, written from its callers (SylaLia.Plugin.IconFont):
// a font image source whose glyph is the code of an icon enum value.
using System;
using Xamarin.Forms;

namespace IconFontHelper
{
    public class IconImageSource<TIcon> : FontImageSource where TIcon : struct, Enum
    {
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(TIcon), typeof(IconImageSource<TIcon>), default(TIcon),
            propertyChanged: (b, o, n) => ((IconImageSource<TIcon>)b).Glyph = char.ConvertFromUtf32(Convert.ToInt32(n)));

        public IconImageSource(string fontFamily)
        {
            FontFamily = fontFamily;
        }

        public TIcon Icon
        {
            get => (TIcon)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }
}
