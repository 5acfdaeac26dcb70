/*
 * Sets up the Android WebView behind a Xamarin.Forms WebView so pages can run scripts and play
 * media. The renderer turns on JavaScript, file-URL access and autoplay, keeps the WebView timers
 * running, and supplies a chrome client that answers page permission requests. That client reads
 * the page URL through a delegate when each request arrives, so its host check follows the
 * element's current source.
 */
using Android.Content;
using Android.Webkit;
using SylaLia.V2.Views.Controls;
using Xamarin.Forms.Platform.Android;

namespace SylaLia.Android.Renderers
{
    public class CustomWebViewRenderer : Xamarin.Forms.Platform.Android.WebViewRenderer
    {
        private readonly global::Android.Content.Context context;

        public CustomWebViewRenderer(Context context) : base(context)
        {
            this.context = context;
        }

        protected override global::Android.Webkit.WebView CreateNativeControl()
        {
            global::Android.Webkit.WebView Control = base.CreateNativeControl();

            Control.Settings.JavaScriptEnabled = true;
            Control.Settings.AllowFileAccessFromFileURLs = true;
            Control.Settings.AllowUniversalAccessFromFileURLs = true;
            // Lets media start without a user tap, so a page can begin audio or video as soon as
            // it loads.
            Control.Settings.MediaPlaybackRequiresUserGesture = false;
            // This next one is crazy important, it's how the events will get fired even if the
            // window is backgrounded.  If you're in a conference, this is crucial.
            Control.ResumeTimers();

            return Control;
        }

        protected override WebViewClient GetWebViewClient()
        {
            return base.GetWebViewClient();
        }

        protected override FormsWebChromeClient GetFormsWebChromeClient()
        {
            // For a source that is not a UrlWebViewSource, such as inline HTML, the delegate
            // returns null and every permission request is denied.
            return new PermissionsWebChromeClient(conferenceEnded: () =>
            {
                Serilog.Log.Logger.Information("ConsoleMessage 'conference:disconnect' received");
            }, pageUrl: () => (Element?.Source as global::Xamarin.Forms.UrlWebViewSource)?.Url);
        }

        protected override void Dispose(bool disposing)
        {
            // PauseTimers affects every WebView in the process, not just this one, and undoes the
            // ResumeTimers call made when the control was created.
            if (disposing && Control != null)
            {
                Control.RemoveFromParent();
                Control.ClearHistory();
                Control.ClearCache(true);
                Control.OnPause();
                Control.RemoveAllViews();
                Control.PauseTimers();
            }
            base.Dispose(disposing);
        }
    }

    public class PermissionsWebChromeClient : FormsWebChromeClient
    {
        private readonly System.Action conferenceEnded;
        private readonly System.Func<string> pageUrl;

        public PermissionsWebChromeClient(System.Action conferenceEnded, System.Func<string> pageUrl)
        {
            this.conferenceEnded = conferenceEnded;
            this.pageUrl = pageUrl;
        }

        /// <summary>
        /// Grants the requested resources only to the host of the page the app loaded; any other
        /// origin is denied.
        /// </summary>
        public override void OnPermissionRequest(PermissionRequest request)
        {
            var url = pageUrl();
            var host = url == null ? null : global::Android.Net.Uri.Parse(url)?.Host;
            // Only the host is compared, so scheme and port do not affect the outcome: a page on
            // host A grants a request from A on any port and denies one from B.
            if (host != null && request.Origin?.Host == host)
                request.Grant(request.GetResources());
            else
                request.Deny();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
