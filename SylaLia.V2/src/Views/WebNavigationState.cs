/*
 * Holds a navigation type and URL. It can be built directly or converted from Xamarin.Forms
 * WebView navigation event args.
 */
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    public class WebNavigationState
    {
        public WebNavigationType Type { get; set; }

        public string Url { get; set; }

        public static WebNavigationState From(WebNavigationType type, string url = null)
            => new WebNavigationState
            {
                Type = type,
                Url = url
            };

        /// <summary>
        /// Only WebNavigationResult.Success maps to Navigated. Any other result, such as Cancel,
        /// Timeout or Failure, maps to Faulted.
        /// </summary>
        public static explicit operator WebNavigationState(
            WebNavigatedEventArgs args)
            => new WebNavigationState
            {
                Type = args.Result == WebNavigationResult.Success ? WebNavigationType.Navigated : WebNavigationType.Faulted,
                Url = args.Url
            };

        /// <summary>
        /// The four named events map to Navigating. Any other value, including the default 0 that
        /// is outside the enum's members, maps to Faulted.
        /// </summary>
        public static explicit operator WebNavigationState(
            WebNavigatingEventArgs args)
            => new WebNavigationState()
            {
                Type = args.NavigationEvent switch
                {
                    WebNavigationEvent.NewPage => WebNavigationType.Navigating,
                    WebNavigationEvent.Back => WebNavigationType.Navigating,
                    WebNavigationEvent.Forward => WebNavigationType.Navigating,
                    WebNavigationEvent.Refresh => WebNavigationType.Navigating,
                    _ => WebNavigationType.Faulted
                },
                Url = args.Url
            };
    }
}
