/*
 * Adds an iOS platform-specific BackSwipeEnable setting for pages, stored as an attached bindable
 * property and reachable through the static get/set helpers or the fluent On<iOS>() configuration.
 */
using Xamarin.Forms;

namespace SylaLia.Common.PlatformSpecific.iOS
{
    public static class PageSpecific
    {
        /// <summary>
        /// Defaults to true, so back swipe stays enabled on any page that never sets it; with
        /// OneTime mode a binding supplies its value only once.
        /// </summary>
        public static readonly BindableProperty BackSwipeEnableProperty =
            BindableProperty.Create("BackSwipeEnable",
                typeof(bool),
                typeof(Page),
                true,
                BindingMode.OneTime);

        public static bool GetBackSwipeEnable(BindableObject element)
        {
            return (bool)element.GetValue(BackSwipeEnableProperty);
        }

        public static void SetBackSwipeEnable(BindableObject element, bool value)
        {
            element.SetValue(BackSwipeEnableProperty, value);
        }

        public static bool GetBackSwipeEnable(this IPlatformElementConfiguration<Xamarin.Forms.PlatformConfiguration.iOS, Page> config)
        {
            return GetBackSwipeEnable(config.Element);
        }

        public static IPlatformElementConfiguration<Xamarin.Forms.PlatformConfiguration.iOS, Page> SetBackSwipeEnable(
            this IPlatformElementConfiguration<Xamarin.Forms.PlatformConfiguration.iOS, Page> config, bool value)
        {
            SetBackSwipeEnable(config.Element, value);
            // Returning the configuration lets calls be chained.
            return config;
        }
    }
}
