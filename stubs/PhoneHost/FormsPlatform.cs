// Stand-in for the phone's Forms platform: the main-thread loop, timers, the ticker that drives animations,
// the system resources and the device facts that Xamarin.Forms asks its platform for.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class FormsPlatform : IPlatformServices
    {
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private static int mainThreadId;

        /// <summary>Makes the calling thread the main thread and gives Forms this platform.</summary>
        public static void Init()
        {
            mainThreadId = Thread.CurrentThread.ManagedThreadId;
            Device.PlatformServices = new FormsPlatform();
            Device.Info = new HostDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        }

        /// <summary>Runs queued main-thread work until the condition holds, calling after when the queue is drained.</summary>
        public static void RunUntil(Func<bool> done, Action after)
        {
            while (!done())
            {
                if (queue.TryTake(out var action, 20))
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Serilog.Log.Logger.Error(e, "Main thread");
                    }

                    // The screen is drawn once the queue is drained; an overlay the app changes off the main thread
                    // while it is drawn leaves it to be drawn after the next action.
                    try
                    {
                        if (queue.Count == 0) after?.Invoke();
                    }
                    catch (InvalidOperationException e)
                    {
                        Serilog.Log.Logger.Error(e, "Main thread: drawing the screen");
                    }
                }
            }
        }

        public bool IsInvokeRequired => Thread.CurrentThread.ManagedThreadId != mainThreadId;

        public void BeginInvokeOnMainThread(Action action) => queue.Add(action);

        public Ticker CreateTicker() => new HostTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(input)));

        public string GetMD5Hash(string input) => Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(input)));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 12,
            NamedSize.Large => 22,
            NamedSize.Title => 24,
            NamedSize.Header => 32,
            _ => 16
        };

        public Color GetNamedColor(string name) => Color.Default;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new System.Net.Http.HttpClient().GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => Console.WriteLine($"(open {uri})");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback()) timer.Dispose();
            }), null, interval, interval);
        }

        public string RuntimePlatform => Device.Android;

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>No renderer measures here: text takes a line of its length, other views their requests.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text;
            var width = view.WidthRequest >= 0 ? view.WidthRequest : Math.Min((text?.Length ?? 0) * 8, double.IsInfinity(widthConstraint) ? double.MaxValue : widthConstraint);
            var height = view.HeightRequest >= 0 ? view.HeightRequest : text == null ? 0 : 20;
            return new SizeRequest(new Size(width, height));
        }

        private class HostTicker : Ticker
        {
            private Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => Device.BeginInvokeOnMainThread(() => SendSignals()), null, 0, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }

        private class HostDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 2340);

            public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 2340 / ScalingFactor);

            public override double ScalingFactor => 2.75;
        }

        private class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
