/*
 * Keeps a test screen's question content scrolled to the top and reserves room for the on-screen
 * keyboard. Activate subscribes to the question view's content changes and to keyboard size
 * reports, and returns one composite disposable that owns both subscriptions. Keyboard sizes set
 * the height of a bottom spacer, and a second spacer is hidden while the keyboard is up. Cleanup
 * separately disposes the question view's own subscription, and taps are forwarded to the question
 * view.
 */
using SylaLia.V2.Services.PlatformServices;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Controls;
using SylaLia.V2.Views.Layouts;
using ImTools;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParticipateTestView : BaseGrid, IChildActivatableView, IFocusHelperReceiver
    {
        private readonly IPlatformDisplayHelper displayHelper;

        /// <summary>
        /// Names the shrink animation so that a later keyboard show can find and abort it.
        /// </summary>
        private string keyboardCompensationAnimationToken = "keyboardCompensationAnimation";

        public ParticipateTestView()
        {
            InitializeComponent();
            displayHelper = CompositionRoot.Resolve<IPlatformDisplayHelper>();
        }

        public IDisposable Activate()
        {
            var disposables = new CompositeDisposable();

            // Jumps to the top without animation whenever the question content changes.
            QuestionView.OnContentChanged
                    .Subscribe(async _ => await mainScrollView.ScrollToAsync(0, 0, false))
                ?.DisposeWith(disposables);


            // Only the last size reported within 50 ms passes. It is clamped to between 0 and half
            // the layout height, so with a half height of 600, a report of 800 becomes 600 and a
            // report of -10 becomes 0.
            displayHelper.KeyboardSize
                            .Throttle(TimeSpan.FromMilliseconds(50))
                            .Select(d => Math.Max(0, Math.Min(LayoutEx.HalfHeight, d)))
                            .ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
                            .Subscribe(async size =>
                                 {
                                     if (size > 0) // Keyboard shows
                                     {
                                         // Hide spring when keyboard shows
                                         if (this.AnimationIsRunning(keyboardCompensationAnimationToken))
                                         {
                                             // Stops a running shrink so it cannot overwrite the
                                             // new height set below.
                                             this.AbortAnimation(keyboardCompensationAnimationToken);
                                         }
                                         this.noKeyboardCompensator.IsVisible = false;

                                         // The spacer fills the keyboard height plus the default
                                         // bottom margin, so content stays above the keyboard.
                                         this.keyboardCompensator.HeightRequest = size + LayoutEx.DefaultContentBottomMargin.Value;
                                         await Task.Delay(250);
                                         return;
                                     }

                                     // Keyboard hides
                                     noKeyboardCompensator.IsVisible = true;

                                     // iOS is slow and buggy - reset without animation
                                     if (DeviceInfo.Platform == DevicePlatform.iOS)
                                     {
                                         // On iOS the spacer is reset at once rather than
                                         // animated.
                                         keyboardCompensator.HeightRequest = 0;
                                         return;
                                     }

                                     // Animate View and leave spring
                                     var v = keyboardCompensator.HeightRequest;
                                     var animation = new Animation(d => keyboardCompensator.HeightRequest = d, v, 0,
                                                                   Easing.CubicInOut);
                                     // Animates the spacer from its current height to 0 over 250
                                     // ms in 16 ms steps, under the token checked when the
                                     // keyboard shows.
                                     animation.Commit(this, keyboardCompensationAnimationToken, 16, 250,
                                                      null, null,
                                                      null);
                                 })
                            .DisposeWith(disposables);

            return disposables;
        }

        public async Task Cleanup()
        {
            // Only the question view's subscription is disposed here; the subscriptions from
            // Activate belong to whoever holds its return value.
            QuestionView.QuestionSubscribe?.Dispose();
        }

        private void FocusHelper_OnTapped(object sender, EventArgs e)
        {
            // Forwards a tap from the focus helper to the same handler used by
            // IFocusHelperReceiver.
            OnTapped();
        }

        public void OnTapped()
        {
            this.QuestionView.OnTapped();
        }
    }
}
