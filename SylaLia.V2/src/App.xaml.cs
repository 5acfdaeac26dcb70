using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Helpers;
using SylaLia.V2.Services;
using SylaLia.V2.Views;
using ReactiveUI;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DeviceInfo = Xamarin.Essentials.DeviceInfo;

namespace SylaLia.V2
{
    public class AppObservableExceptionHandler : IObserver<Exception>
    {
        #region IObserver<Exception>
        
        public void OnNext(Exception fatalException) 
            => Log.Logger.Fatal(fatalException);
        
        public void OnError(Exception error) 
            => Log.Logger.Error(error);
        
        public void OnCompleted()
            => Log.Logger.Error(new NotImplementedException(nameof(AppObservableExceptionHandler) + "."
                                                            + nameof(OnCompleted) + "()"));
        
        #endregion
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public static bool StartingFromRemoteNotificationOpened { get; private set; }
        public static readonly TaskCompletionSource<bool> InitTaskSource = new TaskCompletionSource<bool>();
        
        public App(bool startingFromRemoteNotificationOpened = false)
        {
            StartingFromRemoteNotificationOpened = startingFromRemoteNotificationOpened;
            try
            {
                Constants.DebugBenchmark.Dump("App()");

                LogService.IsEnabled = true;

                InitializeComponent();

                Log.Logger.Debug("CompositionRoot starting init platform");

                CompositionRoot.InitPlatform();

                Log.Logger.Debug("CompositionRoot init platform finished");

                RxApp.DefaultExceptionHandler = new AppObservableExceptionHandler();
                RxApp.TaskpoolScheduler.Catch<Exception>(ex =>
                {
                    ex.Message.DumpToConsolesWithTimestamp();
                    return true;
                });

                Views.LayoutEx.Init();
                PerformanceEx.Init();

                Log.Logger.Debug("CompositionRoot init start");

                CompositionRoot.Init();

                Log.Logger.Debug("CompositionRoot init finish");

                Log.Logger.Debug("IAppStartupService resolve start");

                var svc = CompositionRoot.Resolve<IAppStartupService>();

                Log.Logger.Debug("IAppStartupService start");

                svc.Start();

                Log.Logger.Debug("IAppStartupService start finished");

                LogService.SetAppContext();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.iOS)
            {
                LayoutEx.UpdateSafeArea();
            }
            
            CompositionRoot.Resolve<AppStateMaintainer>().WhenAnyValue(p => p.SynchronizationStatus)
                .Where(x => x == SyncStatus.Ready)
                .Take(1)
                .Delay(Constants.NavigationRefreshDelay)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_=>
                {
                    Log.Information("InitTaskSource will be set to true");
                    InitTaskSource.TrySetResult(true);
                });
        }

        public static bool IsProdBuild =>
#if PROD
        true;
#else
            false;
#endif
    }
}
