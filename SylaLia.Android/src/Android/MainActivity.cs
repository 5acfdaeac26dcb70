/*
 * Hosts the Xamarin.Forms app in one Android activity. OnCreate initializes the platform plugins
 * and Forms, then loads an App instance kept in a static field, so a recreated activity reuses it.
 * Back presses go into an Rx stream built in the constructor, which samples them every 100 ms and
 * replays them as the base back handling on the main thread. Activity results and permission
 * results go to the plugins before the base handling. Window-mode changes are reported to the
 * tracker that MainApp creates, and the static CurrentActivity is how the locale and navigation
 * services reach the activity.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Rg.Plugins.Popup;
using TouchEffect.Android;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ReactiveUI;
using SylaLia.Android.Renderers.Glide;
using SylaLia.Plugin.InAppFileViewer;
using SylaLia.V2;
using PanCardView.Droid;
using System.Reactive.Disposables;
using Android.Runtime;
using SylaLia.V2.Models;
using Campus.Common.SharedHelpers.Extensions;

namespace SylaLia.Android
{
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Set in OnCreate to the most recently created instance. It stays null until the first
        /// OnCreate runs, so code that reads it must not run earlier.
        /// </summary>
        internal static MainActivity CurrentActivity;
        /// <summary>
        /// Static, so it outlives a single activity instance: a recreated activity loads this same
        /// App instead of constructing a new one.
        /// </summary>
        private static App app;
        /// <summary>
        /// Assigned when the pipeline below subscribes to its Create source. Until then
        /// OnBackPressed does nothing, because of its null-conditional call.
        /// </summary>
        private IObserver<Unit> backButtonObserver;
        private IDisposable backButtonSubscription;

        public MainActivity()
        {
            // Sample emits only the latest value at the end of each 100 ms window, so several
            // quick presses collapse into one base.OnBackPressed. The real back handling is
            // therefore delayed by up to 100 ms and runs on the main-thread scheduler. Returning
            // Disposable.Empty means disposing the subscription does not clear backButtonObserver.
            backButtonSubscription = Observable.Create<Unit>(
                    observer =>
                    {
                        backButtonObserver = observer;
                        return Disposable.Empty;
                    })
                .Sample(TimeSpan.FromMilliseconds(100))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(
                    _ =>
                    {
                        // Calls the base handler directly, not the override below; calling the
                        // override would feed the press back into the stream.
                        base.OnBackPressed();
                    });
        }

        /// <summary>
        /// Drops more than one event emit within the re-trigger-prevent timeframe to prevent multiple navigations.
        /// This method is responsible for capturing back button presses and redirecting them to the nav stack's Popped
        /// event via the backButtonObserver.
        /// </summary>
        public override void OnBackPressed()
        {
            // Android's back handling is not called here; it only happens once the sampled stream
            // emits.
            backButtonObserver?.OnNext(Unit.Default);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Set first, so services used during LoadApplication can already reach this activity.
            CurrentActivity = this;
            // Both layout resources must be assigned before base.OnCreate, which reads them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            base.OnCreate(savedInstanceState);
            NativeMedia.Platform.Init(this, savedInstanceState);
            Popup.Init(this);

            TouchEffectPreserver.Preserve();
            // Forms.Init has to run before the App below is constructed and loaded.
            Forms.Init(this, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            FileViewer.Init(this);
            SylaLia.Plugin.Lottie.Platform.Init(this, savedInstanceState);

            GlideForms.Init();
            CardsViewRenderer.Preserve();

            // Only the first OnCreate in the process builds the App; later activity instances
            // reuse it.
            if (app == null)
                app = new App(false);
            LoadApplication(app);

            // AdjustResize shrinks the window when the soft keyboard opens instead of panning the
            // content.
            Window?.SetSoftInputMode(SoftInput.AdjustResize);
            // MaxMemory is the heap limit of the runtime; together with the system memory state it
            // is logged once each time the activity is created.
            var runtimeAvailableBytes = Java.Lang.Runtime.GetRuntime()?.MaxMemory();
            var activityManager = (ActivityManager)GetSystemService(Context.ActivityService);
            var memoryInfo = new ActivityManager.MemoryInfo();
            activityManager?.GetMemoryInfo(memoryInfo);
            this
                .Logger<MainActivity>()
                .Information("Android memory info: MaxMemory: {MaxMemory}; MemoryInfo:{@MemoryInfo}",
                        runtimeAvailableBytes,
                        new { memoryInfo.AvailMem, memoryInfo.TotalMem, memoryInfo.LowMemory });
        }

        protected override void OnDestroy()
        {
            // Ends the back-press pipeline before the base teardown.
            backButtonSubscription?.Dispose();
            base.OnDestroy();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent intent)
        {
            // Only results the NativeMedia plugin recognises are passed to it; the base handling
            // runs for every result.
            if (NativeMedia.Platform.CheckCanProcessResult(requestCode, resultCode, intent))
            {
                NativeMedia.Platform.OnActivityResult(requestCode, resultCode, intent);
            }

            base.OnActivityResult(requestCode, resultCode, intent);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Xamarin.Essentials uses this callback to complete its pending permission requests.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }


        public override void OnMultiWindowModeChanged(bool isInMultiWindowMode, Configuration newConfig)
        {
            // Tracker is null-checked because it is created in MainApp.OnCreate. Via
            // GetWindowType, true is reported as SplitView and false as FullView.
            MainApp.Tracker?.OnNextWithLog(GetWindowType(isInMultiWindowMode), nameof(OnMultiWindowModeChanged));

            base.OnMultiWindowModeChanged(isInMultiWindowMode, newConfig);
        }

        public override void OnPictureInPictureModeChanged(bool isInPictureInPictureMode, Configuration newConfig)
        {
            // Picture-in-picture entry is reported as SplitView through the same mapping.
            MainApp.Tracker?.OnNextWithLog(GetWindowType(isInPictureInPictureMode), nameof(OnPictureInPictureModeChanged));
            base.OnPictureInPictureModeChanged(isInPictureInPictureMode, newConfig);

        }

        public override bool OnPictureInPictureRequested()
        {
            // Returning false declines the system's request to enter picture-in-picture.
            return false;
        }

        private AppState GetWindowType(bool isMulti)
        {
            if (isMulti)
            {
                return AppState.SplitView;
            }

            return AppState.FullView;
        }
    }
}
