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
            // Settings are applied to the new view before it is returned, so they are in effect
            // before any page loads.
            global::Android.Webkit.WebView Control = base.CreateNativeControl();

            Control.Settings.JavaScriptEnabled = true;
            Control.Settings.AllowFileAccessFromFileURLs = true;
            Control.Settings.AllowUniversalAccessFromFileURLs = true;
            // Media can start without a tap, for example call audio or video that plays on load.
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
            // In the code shown, the callback passed here only writes a log entry.
            return new PermissionsWebChromeClient(conferenceEnded: () =>
            {
                Serilog.Log.Logger.Information("ConsoleMessage 'conference:disconnect' received");
            });
        }

        protected override void Dispose(bool disposing)
        {
            // ResumeTimers and PauseTimers act on every WebView in the process, so pausing here
            // also stops timers in any other live web view.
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

        public PermissionsWebChromeClient(System.Action conferenceEnded)
        {
            this.conferenceEnded = conferenceEnded;
        }

        public override void OnPermissionRequest(PermissionRequest request)
        {
            // Every resource the page requests is granted. The app's own Android runtime
            // permissions still limit camera and microphone access.
            request.Grant(request.GetResources());
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
