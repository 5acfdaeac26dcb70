/*
 * Builds a Xamarin.Forms Animation that tweens an element's Opacity toward the Opacity target
 * using the chosen easing.
 */
using Xamarin.Forms;

namespace SylaLia.V2.Views.Animations
{
    /// <summary>
    /// For fading in and out elements
    /// </summary>
    public class FadeAnimation : AnimationDefinition
    {
        public static readonly BindableProperty OpacityProperty =
            BindableProperty.Create(nameof(Opacity), typeof(double), typeof(FadeAnimation), 0d);

        public double Opacity
        {
            get => (double)GetValue(OpacityProperty);
            set => SetValue(OpacityProperty, value);
        }

        public override Animation GetAnimationFor(VisualElement element)
        {
            // A From of exactly 0 counts as unset, so the tween starts at the element's current
            // opacity. For example, From 0.2 with Opacity 1 runs from 0.2 to 1.
            return new Animation(
                v => element.Opacity = v,
                From != 0 ? From : element.Opacity,
                Opacity,
                AnimationsEx.ToEasing(EasingType));
        }
    }
}
