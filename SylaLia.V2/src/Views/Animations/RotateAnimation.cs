/*
 * Builds a Xamarin.Forms Animation that turns an element's Rotation, in degrees, toward the
 * Rotation target using the chosen easing.
 */
using Xamarin.Forms;

namespace SylaLia.V2.Views.Animations
{
    /// <summary>
    /// Animation that rotates elements
    /// </summary>
    public class RotateAnimation : AnimationDefinition
    {
        public static readonly BindableProperty RotationProperty =
            BindableProperty.Create(nameof(Rotation), typeof(double), typeof(FadeAnimation), 0d);

        public double Rotation
        {
            get => (double)GetValue(RotationProperty);
            set => SetValue(RotationProperty, value);
        }

        public override Animation GetAnimationFor(VisualElement element)
        {
            // A From of 0 means the tween starts at the element's current angle. An element at 90
            // with Rotation 0 turns back from 90 to 0, while From 45 would jump to 45 first.
            return new Animation(
                v => element.Rotation = v,
                From != 0 ? From : element.Rotation,
                Rotation,
                AnimationsEx.ToEasing(EasingType));
        }
    }
}
