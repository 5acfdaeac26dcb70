/*
 * Reports screen-edge insets and soft-keyboard height to shared code and controls the Android
 * status bar. The constructor registers this object as the insets listener on the current
 * activity's content view. It seeds currentSafeArea with an estimate built from system resources.
 * Each OnApplyWindowInsets call then either pushes a keyboard height to KeyboardSize or pushes a
 * changed safe area to SafeArea. Status bar color and icon tone, plus keyboard dismissal, act on
 * the current activity's window. Style changes and dismissal are posted to the main thread.
 */
using System;
using System.Reactive.Subjects;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.View;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SylaLia.Android.Renderers;
using SylaLia.V2.Services.PlatformServices;
using SylaLia.V2.Views;
using Android.Util;
using AndroidX.Core.Graphics;
using static Android.OS.Build;
using Activity = Android.App.Activity;
using Color = Xamarin.Forms.Color;

namespace SylaLia.Android.Services
{
    /// <summary>
    /// For avoiding dependency of Xamarin.Essentials direct from cross-platform project, This service is used. 
    /// </summary>
    public class PlatformDisplayHelper : Java.Lang.Object, IOnApplyWindowInsetsListener, IPlatformDisplayHelper
    {
        /// <summary>
        /// True while the last insets pass saw an active text input. It lets the first pass after
        /// the keyboard closes emit 0 exactly once.
        /// </summary>
        private bool isKeyboardShowh;
        /// <summary>
        /// Last known safe area in device-independent units. It is also the baseline subtracted
        /// from the bottom inset to get the keyboard height.
        /// </summary>
        private Thickness currentSafeArea;
        /// <summary>
        /// Last tone applied. It is null until the first SetStatusBarStyle call, so that first call
        /// always goes through.
        /// </summary>
        private StatusBarTone? previousTone;
        /// <summary>
        /// Looked up fresh on each use, so it follows activity changes. It is null when there is no
        /// current activity.
        /// </summary>
        private InputMethodManager CurrentInputMethodManager => (InputMethodManager)((Context)Xamarin.Essentials.Platform.CurrentActivity)?
                    .GetSystemService(Context.InputMethodService);

        /// <summary>
        /// Emits only when a non-keyboard insets pass yields a different safe area.
        /// </summary>
        public Subject<Thickness> SafeArea { get; } = new Subject<Thickness>();
        /// <summary>
        /// Emits the keyboard height on each insets pass while text input is active, and 0 once
        /// when it stops.
        /// </summary>
        public Subject<double> KeyboardSize { get; } = new Subject<double>();

        public PlatformDisplayHelper()
        {
            // Needs MainActivity.CurrentActivity to be set at construction time. The cast and
            // FindViewById fail otherwise.
            var activity = (Activity)MainActivity.CurrentActivity;
            var content = (FrameLayout)activity.FindViewById(global::Android.Resource.Id.Content);
            ViewCompat.SetOnApplyWindowInsetsListener(content, this);
            // Gives GetSafeArea a value before the first insets callback arrives.
            currentSafeArea = GetDefaultSafeArea();
        }

        public Thickness GetSafeArea()
        {
            return currentSafeArea;
        }

        public void SetStatusBarColor(Color color)
        {
            // SetStatusBarColor on the window needs API 21. Older devices keep their color.
            if ((int)Build.VERSION.SdkInt < (int)BuildVersionCodes.Lollipop)
            {
                return;
            }

            var colorToAndroid = color.ToAndroid();
#pragma warning disable CA1416 // This API 'Window.SetStatusBarColor(Color)' is only supported on 'android' version 21 and later
            Xamarin.Essentials.Platform.CurrentActivity?.Window?.SetStatusBarColor(colorToAndroid);
#pragma warning restore CA1416 // This API 'Window.SetStatusBarColor(Color)' is only supported on 'android' version 21 and later
        }

        public void SetStatusBarStyle(StatusBarTone tone)
        {
            // Repeated calls with the same tone skip the main-thread post. The tone is recorded
            // before the UI work runs.
            if (previousTone == tone)
            {
                return;
            }
            previousTone = tone;
            
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // Dark clears the light-status-bar flag. Any other tone sets it.
                if (tone == StatusBarTone.Dark)
                {
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'View.SystemUiFlagLightStatusBar' is unsupported on: 'ios'
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'View.SystemUiFlagLightStatusBar' is unsupported on: 'maccatalyst'
                    RemoveBarAppearanceFlag(StatusBarVisibility.SystemUiFlagLightStatusBar);
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'View.SystemUiFlagLightStatusBar' is unsupported on: 'maccatalyst'
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'View.SystemUiFlagLightStatusBar' is unsupported on: 'ios'
                }
                else
                {
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'View.SystemUiFlagLightStatusBar' is unsupported on: 'ios'
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'View.SystemUiFlagLightStatusBar' is unsupported on: 'maccatalyst'
                    AddBarAppearanceFlag(StatusBarVisibility.SystemUiFlagLightStatusBar);
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'View.SystemUiFlagLightStatusBar' is unsupported on: 'maccatalyst'
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'View.SystemUiFlagLightStatusBar' is unsupported on: 'ios'
                }
            });
        }

        /// <summary>
        /// Returns the insets unchanged, so they are not consumed and still reach the content
        /// view's children.
        /// </summary>
        public WindowInsetsCompat OnApplyWindowInsets(global::Android.Views.View v, WindowInsetsCompat insets)
        {
            var inputMethodManager = CurrentInputMethodManager;
            // The int overload of FromDroidPixels rounds px/density using the current activity.
            // For example, 1050 px at density 3 gives 350.
            var bottomWithoutKeyboard = insets.SystemWindowInsetBottom.FromDroidPixels();
            // When an editor accepts text, the bottom inset is treated as keyboard plus bar. For
            // example, a bottom of 350 with a safe bottom of 48 emits 302.
            if (inputMethodManager?.IsAcceptingText == true)
            {
                isKeyboardShowh = true;
                KeyboardSize?.OnNext(bottomWithoutKeyboard - currentSafeArea.Bottom);
            }
            else
            {
                if (isKeyboardShowh)
                {
                    // On the first pass after the keyboard goes away, only 0 is emitted and the
                    // safe area is left as it was. The next pass updates it.
                    KeyboardSize?.OnNext(0);
                    isKeyboardShowh = false;
                }
                else
                {
                    var safeArea = new Thickness(
                        insets.SystemWindowInsetLeft.FromDroidPixels(),
                        insets.SystemWindowInsetTop.FromDroidPixels(),
                        insets.SystemWindowInsetRight.FromDroidPixels(),
                        bottomWithoutKeyboard
                        );
                    // Thickness compares by value, so identical insets produce no SafeArea
                    // emission.
                    if (safeArea == currentSafeArea)
                    {
                        return insets;
                    }
                    currentSafeArea = safeArea;
                    SafeArea.OnNext(currentSafeArea);
                }
            }
            return insets;
        }

        private static void AddBarAppearanceFlag(StatusBarVisibility flag)
        {
            // A compound assignment evaluates to the assigned value, so the lambda returns the old
            // flags OR the new one.
            SetBarAppearance(barAppearance => barAppearance |= flag);
        }

        private static void RemoveBarAppearanceFlag(StatusBarVisibility flag)
        {
            SetBarAppearance(barAppearance =>
            {
                // Clears only the given bit. For example, flags 0x2010 with flag 0x2000 leave
                // 0x0010.
                int newAppearance = (int)barAppearance & ~(int)flag;
                barAppearance = (StatusBarVisibility)newAppearance;
                return (StatusBarVisibility)newAppearance;
            });
        }

#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Window.DecorView' is unsupported on: 'ios'
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Window.DecorView' is unsupported on: 'maccatalyst'
        /// <summary>
        /// Reads the decor view's visibility flags, lets the caller transform them, and writes them
        /// back. Other flags are preserved.
        /// </summary>
        private static void SetBarAppearance(Func<StatusBarVisibility, StatusBarVisibility> updateAppearance)
        {
            var window = GetCurrentWindow(MainActivity.CurrentActivity);
            var barAppearance = window.DecorView.SystemUiVisibility;

            barAppearance = updateAppearance(barAppearance);

            window.DecorView.SystemUiVisibility = barAppearance;
        }
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'Window.DecorView' is unsupported on: 'maccatalyst'
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'Window.DecorView' is unsupported on: 'ios'

#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Window.ClearFlags(WindowManagerFlags)' is unsupported on: 'ios'
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Window.ClearFlags(WindowManagerFlags)' is unsupported on: 'maccatalyst'
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Window.AddFlags(WindowManagerFlags)' is unsupported on: 'ios'
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Window.AddFlags(WindowManagerFlags)' is unsupported on: 'maccatalyst'
        /// <summary>
        /// Clearing TranslucentStatus and adding DrawsSystemBarBackgrounds lets the window paint
        /// the status bar itself. This happens on every call. A window-less activity throws.
        /// </summary>
        private static Window GetCurrentWindow(Activity activity)
        {
            Window window = activity.Window ?? throw new NullReferenceException();
            window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            return window;
        }
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'Window.ClearFlags(WindowManagerFlags)' is unsupported on: 'maccatalyst'
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'Window.ClearFlags(WindowManagerFlags)' is unsupported on: 'ios'
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'Window.AddFlags(WindowManagerFlags)' is unsupported on: 'ios'
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'Window.AddFlags(WindowManagerFlags)' is unsupported on: 'maccatalyst'

        /// <summary>
        /// Estimates top and bottom bar heights in dp without waiting for live insets. Left and
        /// right are always 0.
        /// </summary>
        private static Thickness GetDefaultSafeArea()
        {
            var context = global::Android.App.Application.Context;
            var windowManager = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            float statusBarHeight = 0;
            float navigationBarHeight = 0;

            // On API 30 and later, system-bar insets are read from the window metrics. Because
            // visibility is ignored, hidden bars still count.
            if ((int)global::Android.OS.Build.VERSION.SdkInt >= (int)BuildVersionCodes.R)
            {
#pragma warning disable CA1416 // Validate platform compatibility
                var windowMetrics = windowManager.CurrentWindowMetrics;
                global::Android.Graphics.Insets windowInsets = windowMetrics.WindowInsets.GetInsetsIgnoringVisibility(WindowInsets.Type.SystemBars());
                statusBarHeight = windowInsets.Top.FromDroidPixels(context);
                navigationBarHeight = windowInsets.Bottom.FromDroidPixels(context);
            }
            else
            {
#pragma warning disable CA1422 // This call site is reachable on all platforms. 'IWindowManager.DefaultDisplay' is obsoleted on: 'android' 30.0 and later
                Display display = windowManager?.DefaultDisplay;
#pragma warning restore CA1422 // This call site is reachable on all platforms. 'IWindowManager.DefaultDisplay' is obsoleted on: 'android' 30.0 and later
                DisplayMetrics realDisplayMetrics = new DisplayMetrics();

#pragma warning disable CA1416 // Validate platform compatibility
                display.GetRealMetrics(realDisplayMetrics);
                // The float overload of FromDroidPixels subtracts 0.5 px before dividing and
                // rounding. For example, 72 px at density 3 gives (71.5/3) → 24.
                float realHeight = ((float)realDisplayMetrics.HeightPixels).FromDroidPixels(context);

                DisplayMetrics displayMetrics = new DisplayMetrics();
                display.GetMetrics(displayMetrics);
                float displayHeight = ((float)displayMetrics.HeightPixels).FromDroidPixels(context);

                // This is the height gap between the full screen and the app-usable display. A
                // positive gap is taken as a sign that an on-screen bar takes space.
                float inScreenTreatmentHeight = realHeight - displayHeight;

                var resources = context.Resources;
                if (resources == null)
                {
                    // Without resources nothing can be measured, so the safe area is all zero.
                    return default;
                }

                var statusBarHeightResId = resources.GetIdentifier("status_bar_height", "dimen", "android");

                // Lookups that find nothing return 0, which leaves the height at 0.
                if (statusBarHeightResId > 0)
                {
                    statusBarHeight = resources.GetDimension(statusBarHeightResId).FromDroidPixels(context);
                }

                bool hasNavigationBar = false;
                var showHasNavigationBar = resources.GetIdentifier("config_showNavigationBar", "bool", "android");

                if (showHasNavigationBar > 0)
                {
                    hasNavigationBar = resources.GetBoolean(showHasNavigationBar);
                }

                var navigationBarHeightResId = resources.GetIdentifier("navigation_bar_height", "dimen", "android");
                if (navigationBarHeightResId > 0)
                {
                    // The navigation bar height counts when the system config says a bar is shown
                    // or the screen gap is positive. Otherwise the bottom stays 0.
                    if (hasNavigationBar || inScreenTreatmentHeight > 0)
                    {
                        navigationBarHeight = resources.GetDimension(navigationBarHeightResId).FromDroidPixels(context);
                    }
                }
#pragma warning restore CA1416 // Validate platform compatibility
            }

            return new Thickness(0, statusBarHeight, 0, navigationBarHeight);
        }

        /// <summary>
        /// Hides the keyboard through the focused view's window and then drops focus. With no
        /// focused view, nothing is hidden or cleared.
        /// </summary>
        public void DismissKeyboard()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                var inputMethodManager = CurrentInputMethodManager;
                var focusedView = Xamarin.Essentials.Platform.CurrentActivity?.CurrentFocus;
                var windowToken = focusedView?.WindowToken;
                if (windowToken != null)
                {
                    inputMethodManager?.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
                }
                focusedView?.ClearFocus();
            });
        }
    }
}
