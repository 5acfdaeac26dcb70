/*
 * Animates an element horizontally to the bindable TranslationX target with the configured easing,
 * starting from From.
 */
using Xamarin.Forms;

namespace SylaLia.V2.Views.Animations
{
    public class TranslateXAnimation : AnimationDefinition
    {
        public static readonly BindableProperty TranslationXProperty =
            BindableProperty.Create(
                propertyName: "TranslationX",
                returnType: typeof(double),
                declaringType: typeof(TranslateXAnimation),
                defaultValue: 0d,
                defaultBindingMode: BindingMode.OneTime);

        public double TranslationX
        {
            get => (double)GetValue(TranslationXProperty);
            set => SetValue(TranslationXProperty, value);
        }

        /// <summary>
        /// A From of 0 is treated as unset and falls back to the element's current offset. For
        /// example, From 0, current 30 and target 100 animates from 30 to 100.
        /// </summary>
        public override Animation GetAnimationFor(VisualElement element) => new Animation(
            callback: v => element.TranslationX = v,
            start: From != default(double) ? From : element.TranslationX,
            end: TranslationX,
            easing: EasingType.ToEasing());
    }
}
