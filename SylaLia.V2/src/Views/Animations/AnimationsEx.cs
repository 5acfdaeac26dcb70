using Xamarin.Forms;

namespace SylaLia.V2.Views.Animations
{
    /// <summary>
    /// Extension helpers for the animation types in this namespace.
    /// </summary>
    public static class AnimationsEx
    {
        /// <summary>
        /// These we create ourselves. Just to keep the rest of the library from using Xamarin.Forms.Easing
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Easing ToEasing(this EasingType type)
        {
            // Maps the library's own EasingType one to one onto the matching Xamarin.Forms easing.
            switch (type)
            {
                case EasingType.BounceIn:
                    return Easing.BounceIn;
                case EasingType.BounceOut:
                    return Easing.BounceOut;
                case EasingType.CubicIn:
                    return Easing.CubicIn;
                case EasingType.CubicInOut:
                    return Easing.CubicInOut;
                case EasingType.CubicOut:
                    return Easing.CubicOut;
                case EasingType.Linear:
                    return Easing.Linear;
                case EasingType.SinIn:
                    return Easing.SinIn;
                case EasingType.SinInOut:
                    return Easing.SinInOut;
                case EasingType.SinOut:
                    return Easing.SinOut;
                case EasingType.SpringIn:
                    return Easing.SpringIn;
                case EasingType.SpringOut:
                    return Easing.SpringOut;
                default:
                    // Unknown values give null. The Animation constructors that receive this value
                    // are then called with a null easing, so new EasingType members need a case
                    // here.
                    return null;
            }
        }
    }

    /// <summary>
    /// Base object for how an animations is going to animate an element
    /// Classes inheriting from this one are going to do the animation on their own way.
    /// They will share these following characteristics though.
    /// </summary>
    public abstract class AnimationDefinition : BindableObject
    {
        #region Bindable Properties

        /// <summary>
        /// BeginAt and EndAt are fractions of a parent animation's timeline, defaulting to 0 and 1
        /// for the full span; for example 0.4 to 1 runs over the last 60 percent.
        /// </summary>
        public static readonly BindableProperty BeginAtProperty =
            BindableProperty.Create(nameof(BeginAt), typeof(double), typeof(AnimationDefinition), 0d);

        public static readonly BindableProperty EndAtProperty =
            BindableProperty.Create(nameof(EndAt), typeof(double), typeof(AnimationDefinition), 1d);

        /// <summary>
        /// Default is null for a double property; getters cast with (double), so a value must be in
        /// place before From is read.
        /// </summary>
        public static readonly BindableProperty FromProperty =
            BindableProperty.Create(nameof(From), typeof(double), typeof(AnimationDefinition), null);

        /// <summary>
        /// The property is registered under the name "EasingType", not "Easing", so bindings and
        /// styles must use that name.
        /// </summary>
        public static readonly BindableProperty EasingProperty =
            BindableProperty.Create(nameof(EasingType), typeof(EasingType), typeof(AnimationDefinition),
                EasingType.Linear);

        /// <summary>
        /// The change callback writes the new value back to Delay, which stores the value it
        /// already holds.
        /// </summary>
        public static readonly BindableProperty DelayProperty =
            BindableProperty.Create(nameof(Delay), typeof(int), typeof(AnimationDefinition), 0, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((AnimationDefinition)bindable).Delay = (int)newValue);

        #endregion

        #region Public Properties

        public double BeginAt
        {
            get => (double)GetValue(BeginAtProperty);
            set => SetValue(BeginAtProperty, value);
        }

        public double EndAt
        {
            get => (double)GetValue(EndAtProperty);
            set => SetValue(EndAtProperty, value);
        }

        /// <summary>
        /// Target value that the animation will start from.
        /// </summary>
        public double From
        {
            get => (double)GetValue(FromProperty);
            set => SetValue(FromProperty, value);
        }

        /// <summary>
        /// Linear by default but that's it really only important for some of the animations
        /// </summary>
        public EasingType EasingType
        {
            get => (EasingType)GetValue(EasingProperty);
            set => SetValue(EasingProperty, value);
        }

        /// <summary>
        /// In milliseconds. 0 by default.
        /// </summary>
        public int Delay
        {
            get => (int)GetValue(DelayProperty);
            set => SetValue(DelayProperty, value);
        }
        #endregion

        /// <summary>
        /// Protected: only subclasses that implement GetAnimationFor can be created.
        /// </summary>
        protected AnimationDefinition()
        {
        }

        /// <summary>
        /// Returns an animation for the specificed element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public abstract Animation GetAnimationFor(VisualElement element);
    }
}
