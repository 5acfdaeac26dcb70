using Rg.Plugins.Popup.Animations;

namespace SylaLia.V2.Views
{
    /// <summary>
    /// The popups' slide animation; it takes all its settings from MoveAnimation.
    /// </summary>
    public class NoFlickerMoveAnimation : MoveAnimation
    {
    }
}
