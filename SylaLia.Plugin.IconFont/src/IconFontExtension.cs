using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.Plugin.IconFont
{
    /// <summary>
    /// XAML shorthand for a CampusIcon by name, as in {iconFont:IconFont IcoClock}; the "Ico"
    /// prefix is optional.
    /// </summary>
    [ContentProperty(nameof(Name))]
    public class IconFontExtension : IMarkupExtension<CampusIcon>
    {
        public string Name { get; set; }

        /// <summary>
        /// An unknown name fails loudly, as a misspelt x:Static member would.
        /// </summary>
        public CampusIcon ProvideValue(IServiceProvider serviceProvider)
        {
            var name = Name?.Trim() ?? string.Empty;
            if (name.StartsWith("Ico", StringComparison.Ordinal) && !Enum.IsDefined(typeof(CampusIcon), name))
                name = name.Substring(3);

            if (!Enum.TryParse(name, out CampusIcon icon))
                throw new ArgumentException($"Unknown icon {Name}", nameof(Name));

            return icon;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
