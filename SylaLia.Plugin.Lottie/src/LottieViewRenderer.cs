/*
 * Hosts each LottieView in an AXrLottieImageView on Android: the source becomes a drawable
 * attached to a new native control, and later property changes reload it or start and stop
 * playback.
 */
using Com.Aghajari.Rlottie;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.Graphics;
using static Com.Aghajari.Rlottie.AXrLottieImageView;
using Object = Java.Lang.Object;

namespace SylaLia.Plugin.Lottie
{
    public class LottieViewRenderer : ViewRenderer<LottieView, AXrLottieImageView>
    {
        public LottieViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<LottieView> e)
        {
            base.OnElementChanged(e);

            (Control as Object)?.Dispose();
            SetNativeControl(new AXrLottieImageView(Context));
            SetupAnimationView(e.NewElement?.Source);
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Element == null || Control == null)
                return;

            switch (e.PropertyName)
            {
                case nameof(LottieView.Source):
                    SetupAnimationView(Element?.Source);
                    break;
                case nameof(LottieView.IsAnimating):
                case nameof(LottieView.IsVisible):
                case nameof(LottieView.IsEnabled):

                    // Plays only when all three flags are true; for example a hidden view with
                    // IsAnimating true stops.
                    if (Element.IsAnimating && Element.IsVisible && Element.IsEnabled)
                        Control.PlayAnimation();
                    else
                        Control.StopAnimation();
                    break;
                default: return;
            }
        }

        void SetupAnimationView(LottieSource source)
        {
            if (Control == null)
                return;

            // A null or blank source leaves the control unchanged.
            if (string.IsNullOrWhiteSpace(source?.Value))
                return;

            var animation = source.GetAnimation();

            animation.SetAntiAlias(true);
            // Without hardware acceleration the view is switched to a software layer before the
            // drawable is attached.
            if (!Control.IsHardwareAccelerated)
            {
                Control.SetLayerType(Android.Views.LayerType.Software, null);
            }
            Control.SetLottieDrawable(animation);
            Control.SetAutoRepeat(true);
            // Only IsAnimating is checked here; visibility and enabled state are applied on their
            // next change.
            if (Element?.IsAnimating ?? false)
            {
                Control.PlayAnimation();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Playback stops before the base class disposes the control.
            Control?.StopAnimation();

            base.Dispose(disposing);
        }
    }
}
