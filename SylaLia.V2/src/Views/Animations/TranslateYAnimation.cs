/*
 * Animates an element vertically to the bindable TranslationY target with the configured easing,
 * starting from From.
 */
using Xamarin.Forms;

namespace SylaLia.V2.Views.Animations
{
    public class TranslateYAnimation : AnimationDefinition
    {
        public static readonly BindableProperty TranslationYProperty =
            BindableProperty.Create(
                propertyName: "TranslationY",
                returnType: typeof(double),
                declaringType: typeof(TranslateYAnimation),
                defaultValue: 0d,
                defaultBindingMode: BindingMode.OneTime);

        public double TranslationY
        {
            get => (double)GetValue(TranslationYProperty);
            set => SetValue(TranslationYProperty, value);
        }

        /// <summary>
        /// A From of 0 is treated as unset and falls back to the element's current offset. For
        /// example, From 0, current 40 and target −20 animates from 40 to −20.
        /// </summary>
        public override Animation GetAnimationFor(VisualElement element) => new Animation(
            callback: v => element.TranslationY = v,
            start: From != default(double) ? From : element.TranslationY,
            end: TranslationY,
            easing: EasingType.ToEasing());
    }
}
