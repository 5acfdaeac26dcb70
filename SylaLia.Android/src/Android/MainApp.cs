/*
 * Sets up process-wide services before any activity exists. It resets the benchmark, configures
 * Serilog with the Android log sink, sends unhandled Android exceptions to a fatal log and creates
 * the shared AppTrackingService. Platform services are registered through a handler attached to
 * CompositionRoot.RegisterPlatform, which receives that tracker. The class also observes the
 * process lifecycle and turns each lifecycle event, and low memory, into an AppState pushed to the
 * tracker.
 */
using Android.App;
using Android.Runtime;
using SylaLia.V2.Constants;
using SylaLia.V2.Models;
using SylaLia.V2.Services;

namespace SylaLia.Android
{
    using System;
    using AndroidX.Lifecycle;
    using global::Android.OS;
    using Java.Interop;
    using SylaLia.Android.Logs;
    using SylaLia.Droid.Services;
    using SylaLia.Plugin.InAppFileViewer;
    using SylaLia.V2;
    using ILifecycleObserver = AndroidX.Lifecycle.ILifecycleObserver;

    [Application(AllowBackup = false)]
    public class MainApp : Application, ILifecycleObserver
    {
        public MainApp(IntPtr handle, JniHandleOwnership ownerShip)
            : base(handle, ownerShip)
        {
        }

        /// <summary>
        /// Created in OnCreate. MainActivity reads it with a null check; the lifecycle handlers
        /// here use it directly.
        /// </summary>
        internal static AppTrackingService Tracker { get; private set; }

        public override void OnCreate()
        {
            DebugBenchmark.Restart();

            var loggerConfiguration = LogService.Configure(x => x.WriteTo.DroidLog());
            Serilog.Log.Logger = loggerConfiguration.CreateLogger();

            // The logger is assigned before this line, so the handler can write through it.
            AndroidEnvironment.UnhandledExceptionRaiser += UnhandledExceptionRaiser;

            Tracker = new AppTrackingService();
            // Only subscribes; Init runs whenever CompositionRoot raises RegisterPlatform.
            CompositionRoot.RegisterPlatform += () =>
            {
                RegisterPlatformServices.Init(Tracker);
            };


            // Registers this object with the process lifecycle, so the methods marked with
            // Lifecycle.Event fire for the app as a whole. Export makes those methods callable
            // from Java.
            ProcessLifecycleOwner.Get().Lifecycle.AddObserver(this);
            
            base.OnCreate();
        }

        /// <summary>
        /// Reads Build.VERSION.SdkInt on first access and caches it in the nullable field below.
        /// </summary>
        public static BuildVersionCodes SdkInt => (sdkInt ??= Build.VERSION.SdkInt).Value;

        private static BuildVersionCodes? sdkInt;

        [Export]
        [Lifecycle.Event.OnStart]
        public void OnStartLifecycle()
        {
            Tracker.OnNextWithLog(AppState.Foreground, nameof(OnStartLifecycle));
        }

        [Export]
        [Lifecycle.Event.OnDestroy]
        public void OnDestroyLifecycle()
        {
            Tracker.OnNextWithLog(AppState.Destroyed, nameof(OnDestroyLifecycle));
        }

        [Export]
        [Lifecycle.Event.OnResume]
        public void OnResumeLifecycle()
        {
            // Resume reports Foreground, the same state as start.
            Tracker.OnNextWithLog(AppState.Foreground, nameof(OnResumeLifecycle));
        }

        [Export]
        [Lifecycle.Event.OnStop]
        public void OnStopLifecycle()
        {
            Tracker.OnNextWithLog(AppState.Backgrund, nameof(OnStopLifecycle));
        }


        [Export]
        [Lifecycle.Event.OnPause]
        public void OnPauseLifecycle()
        {
            Tracker.OnNextWithLog(AppState.Inactive, nameof(OnPauseLifecycle));
        }

        public override void OnLowMemory()
        {
            Tracker.OnNextWithLog(AppState.LowMemory, nameof(OnLowMemory));
                
            // After the state is reported, Glide's in-memory image cache is cleared to free
            // memory.
            Bumptech.Glide.Glide.Get(Context).ClearMemory();
            base.OnLowMemory();
        }

        [Export]
        [Lifecycle.Event.OnCreate]
        public void OnCreateLifecycle()
        {
        }

        private void UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs ex)
        {
            LoggerEx.Fatal(Serilog.Log.Logger, ex.Exception, nameof(UnhandledExceptionRaiser));
        }
    }
}
