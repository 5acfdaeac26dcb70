// Stand-in for the phone: starts SylaLia V2 as the Android head does (MainApp.OnCreate, MainActivity.OnCreate,
// RegisterPlatformServices.Init) on this machine's Forms platform, and runs it on its own main thread.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient;
using Com.OneSignal;
using Serilog;
using SylaLia.V2;
using SylaLia.V2.Models;
using SylaLia.V2.Services;
using SylaLia.V2.Services.Media;
using SylaLia.V2.Services.Notifications;
using SylaLia.V2.Services.PlatformServices;
using Xamarin.Essentials.Host;
using Xamarin.Forms;

namespace PhoneHost
{
    public class Phone
    {
        private static readonly TaskCompletionSource<Phone> started = new TaskCompletionSource<Phone>();

        public AppTrackingService Tracker { get; } = new AppTrackingService();

        public PlatformLoadingDialog LoadingDialog { get; } = new PlatformLoadingDialog();

        public App App { get; private set; }

        public Screen Screen { get; private set; }

        /// <summary>
        /// Starts the phone once per process: api is the server's address, data the folder for preferences,
        /// databases and files, files what the pickers and the gallery offer.
        /// </summary>
        public static Phone Start(string api, string data, string files)
        {
            var thread = new Thread(() =>
            {
                var phone = new Phone();
                try
                {
                    phone.Boot(api, data, files);
                }
                catch (Exception e)
                {
                    started.TrySetException(e);
                    return;
                }

                started.TrySetResult(phone);
                FormsPlatform.RunUntil(() => false, phone.Screen.AfterEachAction);
            }) { IsBackground = true, Name = "Main" };
            thread.Start();
            return started.Task.GetAwaiter().GetResult();
        }

        private void Boot(string api, string data, string files)
        {
            Directory.CreateDirectory(data);
            EssentialsHost.DataDirectory = data;
            EssentialsHost.PickerDirectory = Directory.CreateDirectory(files).FullName;
            EssentialsHost.AppAssembly = typeof(App).Assembly;
            // As on Android, the app's documents folder (SpecialFolder.MyDocuments) is its private files folder.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Xamarin.Essentials.FileSystem.AppDataDirectory);
            FormsPlatform.Init();

            // MainApp.OnCreate: the logger (to a file in the data folder), the tracker and the platform services.
            Log.Logger = LogService.Configure(x => x).CreateLogger();
            BaseServiceBuilder.MainBaseUrl = api.TrimEnd('/');
            CompositionRoot.RegisterPlatform += () =>
            {
                CompositionRoot.RegisterInstance<AppTrackingService, IAppTrackingService>(Tracker);
                CompositionRoot.RegisterSingleInstanceAsInterface<ImageHelper, IImageHelper>();
                CompositionRoot.RegisterSingleInstanceAsInterface<PlatformLocaleService, IPlatformLocaleService>();
                CompositionRoot.RegisterSingleInstanceAsInterface<PlatformDisplayHelper, IPlatformDisplayHelper>();
                CompositionRoot.RegisterTransientAsInterface<SystemNavigationService, ISystemNavigationService>();
                CompositionRoot.RegisterInstance<PlatformLoadingDialog, ILoadingDialog>(LoadingDialog);
                CompositionRoot.RegisterSingleInstanceAsInterface<NotificationsCleaner, INotificationsCleaner>();
                CompositionRoot.RegisterTransientAsInterface<PlatformDeviceInfo, IDeviceInfo>();
                CompositionRoot.Resolve<IPlatformDisplayHelper>();
            };

            // MainActivity.OnCreate: the app, loaded and started, then in the foreground.
            App = new App(false);
            Screen = new Screen(this);
            typeof(Application).GetMethod("SendStart", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(App, null);
            // The lifecycle reports the app active once its first page is on the screen, as Android's does after the activity shows.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                Tracker.OnNextWithLog(AppState.Active, "OnResume");
                return false;
            });
        }

        /// <summary>Runs the function on the main thread and waits for it, as a touch would.</summary>
        public T Do<T>(Func<T> function)
        {
            var done = new TaskCompletionSource<T>();
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    done.SetResult(function());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>One typed command of the touch screen; returns what the screen answers.</summary>
        public string Command(string line)
        {
            var parts = (line ?? "").Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            switch (parts[0])
            {
                case "show":
                    return Do(Screen.Show);
                case "tap" when parts.Length == 2 && int.TryParse(parts[1], out var n):
                    return Do(() => Screen.Tap(n));
                case "type" when parts.Length >= 2 && int.TryParse(parts[1], out var n):
                    // Without text, the field is cleared (as deleting all its characters does).
                    return Do(() => Screen.Type(n, parts.Length == 3 ? parts[2] : ""));
                case "swipe" when parts.Length >= 2 && int.TryParse(parts[1], out var n):
                    return Do(() => Screen.Swipe(n, parts.Length == 3 ? parts[2] : "up"));
                case "back":
                    return Do(Screen.Back);
                case "push" when parts.Length > 1:
                    OneSignal.Current.DeliverJson(line.Trim().Substring(4).Trim());
                    return "(push delivered)";
                default:
                    return "commands: show | tap N | type N [TEXT] | swipe N [up|down|left|right] | back | push JSON | quit";
            }
        }
    }
}
