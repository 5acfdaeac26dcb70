/*
 * Configures the popup variants built on SlidePopup. StyledPopup turns on a move animation that
 * slides in and out from the bottom, with a backdrop that does not pass touches through. Each
 * subclass then adjusts these settings and picks the bottom spacer SlidePopup appends: default
 * margins, keyboard space or none. TopPopup switches to the top-anchored layout and animation.
 */
using System.Threading.Tasks;
using SylaLia.V2.ViewModels;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces.Animations;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    /// <summary>
    /// Shared look for the popup variants; its constructor settings are defaults that the
    /// subclasses below overwrite where they differ.
    /// </summary>
    public class StyledPopup<TViewModel> : SlidePopup<TViewModel>
        where TViewModel : class, IBaseVm
    {
        protected StyledPopup(bool isTop = false) : base(isTop)
        {
            // Slides in over 500 ms and out over 250 ms through the bottom edge; the backdrop
            // itself is not animated.
            IsAnimationEnabled = true;
            Animation = new NoFlickerMoveAnimation()
            {
                DurationIn = 500,
                DurationOut = 250,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                HasBackgroundAnimation = false,
                PositionIn = MoveAnimationOptions.Bottom,
                PositionOut = MoveAnimationOptions.Bottom
            };
            // Touches on the backdrop are not passed to the page behind the popup.
            BackgroundInputTransparent = false;
            BackgroundColor = Color.FromHex("#64000000");
        }

        protected override async Task OnAppearingAnimationBeginAsync()
        {
            await base.OnAppearingAnimationBeginAsync();
        }

        protected override async Task OnDisappearingAnimationBeginAsync()
        {
            await base.OnDisappearingAnimationBeginAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
    }

    /// <summary>
    /// No animation and a transparent backdrop, and both the popup and its backdrop let touches
    /// through to the page behind.
    /// </summary>
    public class SystemPopup<TViewModel> : StyledPopup<TViewModel>
        where TViewModel : class, IBaseVm
    {
        protected SystemPopup() : base()
        {
            IsAnimationEnabled = false;
            CloseWhenBackgroundIsClicked = false;
            InputTransparent = true;
            BackgroundInputTransparent = true;
            BackgroundColor = Color.Transparent;
            // iOS and Android get identical settings, and the final assignment disables keyboard
            // offset on every platform.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                HasSystemPadding = true;
                HasKeyboardOffset = false;
            }
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                HasSystemPadding = true;
                HasKeyboardOffset = false;
            }
            HasKeyboardOffset = false;
        }
    }

    public class NoKeyboardPopup<TViewModel> : StyledPopup<TViewModel>
        where TViewModel : class, IBaseVm
    {
        /// <summary>
        /// Adds the default bottom margin and safe-area rows on iOS and Android only; elsewhere no
        /// spacer is appended. Tapping the backdrop closes it.
        /// </summary>
        protected NoKeyboardPopup() : base()
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                HasSystemPadding = false;
                HasKeyboardOffset = false;
                PrepareAsDefaultPopup();
            }
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                HasSystemPadding = false;
                HasKeyboardOffset = false;
                PrepareAsDefaultPopup();
            }
            CloseWhenBackgroundIsClicked = true;
        }
    }

    public class KeyboardPopup<TViewModel> : StyledPopup<TViewModel>
        where TViewModel : class, IBaseVm
    {
        /// <summary>
        /// Reserves space below the content: the keyboard height on iOS, screen width minus 40 on
        /// Android.
        /// </summary>
        protected KeyboardPopup() : base()
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                HasSystemPadding = false;
                HasKeyboardOffset = false;
                PrepareAsiOSKeyboardPopup();
            }
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                HasSystemPadding = false;
                HasKeyboardOffset = false;
                PrepareAsDroidKeyboardPopup();
            }
            CloseWhenBackgroundIsClicked = true;
        }
    }

    public class TopPopup<TViewModel> : StyledPopup<TViewModel>
        where TViewModel : class, IBaseVm
    {
        /// <summary>
        /// Passing true selects the top-anchored layout, for which the Prepare methods would do
        /// nothing.
        /// </summary>
        protected TopPopup() : base(true)
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                // On Android, negative top padding equal to the top safe area shifts the popup up
                // by that amount, while SlidePopup's first row still reserves that height.
                Padding = new Thickness(0, -LayoutEx.TopSafeArea, 0, 0);
            }
            HasSystemPadding = false;
            HasKeyboardOffset = false;
            CloseWhenBackgroundIsClicked = true;
            // Replaces the bottom animation set by StyledPopup with one entering and leaving
            // through the top edge, keeping the same durations.
            Animation = new NoFlickerMoveAnimation()
            {
                DurationIn = 500,
                DurationOut = 250,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                HasBackgroundAnimation = false,
                PositionIn = MoveAnimationOptions.Top,
                PositionOut = MoveAnimationOptions.Top
            };
        }
    }
}
