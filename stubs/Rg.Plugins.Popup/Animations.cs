// Stand-in for Rg.Plugins.Popup's animation types (IPopupAnimation, FadeAnimation, MoveAnimation, MoveAnimationOptions).
// Nothing is drawn here: the animations only carry the settings the app gives them.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Enums
{
    /// <summary>Edge a move animation enters from or leaves to (the app uses Top and Bottom).</summary>
    public enum MoveAnimationOptions
    {
        Top,
        Bottom,
    }
}

namespace Rg.Plugins.Popup.Interfaces.Animations
{
    /// <summary>The type of <see cref="Rg.Plugins.Popup.Pages.PopupPage.Animation"/>.</summary>
    public interface IPopupAnimation
    {
    }
}

namespace Rg.Plugins.Popup.Animations
{
    using Rg.Plugins.Popup.Enums;
    using Rg.Plugins.Popup.Interfaces.Animations;

    /// <summary>Fade in/out, as set in XAML: &lt;animations:FadeAnimation/&gt;.</summary>
    public class FadeAnimation : IPopupAnimation
    {
    }

    /// <summary>Slide in/out; the app's NoFlickerMoveAnimation derives from it and sets these.</summary>
    public class MoveAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
    }
}
