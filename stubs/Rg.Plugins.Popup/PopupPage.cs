// Stand-in for Rg.Plugins.Popup.Pages.PopupPage: a ContentPage shown over the app by PopupNavigation.
// Keeps the bindable settings the app sets; a host raises a background tap with SendBackgroundClick().
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty IsAnimationEnabledProperty =
            BindableProperty.Create(nameof(IsAnimationEnabled), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage));

        public static readonly BindableProperty BackgroundInputTransparentProperty =
            BindableProperty.Create(nameof(BackgroundInputTransparent), typeof(bool), typeof(PopupPage), false);

        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty HasSystemPaddingProperty =
            BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty HasKeyboardOffsetProperty =
            BindableProperty.Create(nameof(HasKeyboardOffset), typeof(bool), typeof(PopupPage), true);

        public bool IsAnimationEnabled
        {
            get => (bool)GetValue(IsAnimationEnabledProperty);
            set => SetValue(IsAnimationEnabledProperty, value);
        }

        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public bool BackgroundInputTransparent
        {
            get => (bool)GetValue(BackgroundInputTransparentProperty);
            set => SetValue(BackgroundInputTransparentProperty, value);
        }

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public bool HasSystemPadding
        {
            get => (bool)GetValue(HasSystemPaddingProperty);
            set => SetValue(HasSystemPaddingProperty, value);
        }

        public bool HasKeyboardOffset
        {
            get => (bool)GetValue(HasKeyboardOffsetProperty);
            set => SetValue(HasKeyboardOffsetProperty, value);
        }

        /// <summary>Raised when the backdrop around the popup's content is tapped.</summary>
        public event EventHandler BackgroundClicked;

        /// <summary>Return true to have the popup removed from the stack after a background tap.</summary>
        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

        protected virtual Task OnAppearingAnimationBeginAsync() => Task.CompletedTask;

        protected virtual Task OnDisappearingAnimationBeginAsync() => Task.CompletedTask;

        internal Task AppearingAnimationBeginAsync() => OnAppearingAnimationBeginAsync();

        internal Task DisappearingAnimationBeginAsync() => OnDisappearingAnimationBeginAsync();

        /// <summary>
        /// What a tap on the backdrop does: raises BackgroundClicked, then removes the popup when
        /// OnBackgroundClicked returns true. A backdrop that lets touches through is not tapped.
        /// Returns whether the popup was removed.
        /// </summary>
        public async Task<bool> SendBackgroundClick()
        {
            if (BackgroundInputTransparent) return false;
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            if (!OnBackgroundClicked()) return false;
            if (!PopupNavigation.Instance.PopupStack.Contains(this)) return false;
            await PopupNavigation.Instance.RemovePageAsync(this);
            return true;
        }
    }
}
