using System;
using System.IO;
#if __ANDROID__
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Pdf;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SylaLia.Plugin.InAppFileViewer;
using Java.IO;
using Environment = System.Environment;
using Uri = Android.Net.Uri;
#endif

namespace SylaLia.Plugin.InAppFileViewer
{
    public static partial class FileViewer
    {
#if __ANDROID__
        private static global::Android.Content.Context _context;
#endif
        public static IDisposable OpenPdf(string filePath, string fileName)
        {
            return PlatformOpenPdf(filePath, fileName);
        }

        /// <summary>
        /// Returns an exception when pdf viewer already runs 
        /// </summary>
        private static Exception AlreadyOpenException => 
            new Exception("The PDF File viewer is already running at the moment");

#if __ANDROID__
        public static void Init(global::Android.Content.Context context)
        {
            // Init must be called before OpenPdf, because the launch uses this context.
            _context = context;
        }

        private static IDisposable PlatformOpenPdf(string filePath, string fileName)
        {
            // Only one viewer may run at a time: a live activity instance means another viewer is
            // still open, so this throws before anything is queued.
            if (SylaLia.Plugin.InAppFileViewer.Android.PdfViewerActivity.instance != null)
            {
                throw AlreadyOpenException;
            }

            // StartActivity is posted to the main thread, so it runs after this method returns and
            // the check above does not cover the launch itself.
            var intent = SylaLia.Plugin.InAppFileViewer.Android.PdfViewerActivity.LaunchPdfFromPath(filePath);
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                _context.StartActivity(intent);
            });

            // The returned handle finishes whichever viewer instance is live when it is disposed,
            // posted to the main thread.
            return new FileViewerDispose(() => {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    SylaLia.Plugin.InAppFileViewer.Android.PdfViewerActivity.instance?.Finish();
                });
            });
        }
#endif
    }
    internal class FileViewerDispose : IDisposable
    {
        private Action _dispose;
        internal FileViewerDispose(Action dispose)
        {
            _dispose = dispose;
        }
        public void Dispose()
        {
            _dispose?.Invoke();
            // Clearing the action makes a second Dispose do nothing.
            _dispose = null;
        }
    }
}
