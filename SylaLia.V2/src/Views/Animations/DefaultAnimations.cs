using SylaLia.V2.Views.Fabs;
using Xamarin.Essentials;

namespace SylaLia.V2.Views.Animations
{
    /// <summary>
    /// Default animation to fade in the background grid when the Fab is activated
    /// </summary>
    public class DefaultFabActivateFadeAnimation : FadeAnimation
    {
        public DefaultFabActivateFadeAnimation()
        {
            // The fade starts at 0.2 and not 0, because the fade animations read a From of 0 as
            // "start at the element's current opacity".
            From = 0.2;
            Opacity = 1;
            EasingType = EasingType.CubicInOut;
        }
    }

    /// <summary>
    /// Default animation how an fab moves up when it gets activated. 
    /// </summary>
    public class DefaultFabActivateTranslateYAnimation : TranslateYAnimation
    {
        public DefaultFabActivateTranslateYAnimation()
        {
            // Moves the fab to the offset defined on Fab; the deactivate animation returns it to
            // 0.
            TranslationY = Fab.DefaultActivateTranslationY;
            EasingType = EasingType.SpringOut;
        }
    }

    /// <summary>
    /// Default animation to fade out the background grid when the Fab is deactivated
    /// </summary>
    public class DefaultFabDeactivateFadeAnimation : FadeAnimation
    {
        public DefaultFabDeactivateFadeAnimation()
        {
            From = 1;
            // Mirrors the activate fade: from 1 back down to 0.2.
            Opacity = 0.2;
            EasingType = EasingType.CubicInOut;
        }
    }

    /// <summary>
    /// Default animation how an fab moves down when it gets deactivated. 
    /// </summary>
    public class DefaultFabDeactivateTranslateYAnimation : TranslateYAnimation
    {
        public DefaultFabDeactivateTranslateYAnimation()
        {
            TranslationY = 0;
            EasingType = EasingType.CubicInOut;
        }
    }

    /// <summary>
    /// Default animation how the group's fab rotates
    /// </summary>
    public class DefaultFabActivateRotationAnimation : RotateAnimation
    {
        public DefaultFabActivateRotationAnimation()
        {
            // Rotation waits until 40 percent of the parent animation has run, so it starts after
            // the other parts are under way.
            BeginAt = 0.4;
            EndAt = 1;
            // Rotation is 0 and From is 0, so the rotation runs from the element's current angle
            // back to 0.
            Rotation = 0;
            EasingType = EasingType.CubicOut;
        }
    }

    /// <summary>
    /// Default animation toast messages use when they get activated
    /// </summary>
    public class DefaultToastActivateTranslateXAnimation : TranslateXAnimation
    {
        public DefaultToastActivateTranslateXAnimation()
        {
            TranslationX = 0;
            EasingType = EasingType.SpringOut;
        }
    }

    /// <summary>
    /// Default animation toast messages use when they get deactivated
    /// </summary>
    public class DefaultToastDeactivateTranslateXAnimation : TranslateXAnimation
    {
        public DefaultToastDeactivateTranslateXAnimation()
        {
            // Slides the toast left by one full layout width, moving it out past the left edge.
            TranslationX = -LayoutEx.Width;
            EasingType = EasingType.SpringOut;
        }
    }
}
