using System;
using System.Collections.Generic;
using System.Linq;
using SylaLia.V2.Views.Animations;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Fabs {
    /// <inheritdoc />
    /// <summary>
    /// FAB with view as content
    /// </summary>
    public class FabViewControl : FabControlBase {

        #region prop

        /// <summary>
        /// Gets or sets the fab view.
        /// </summary>
        /// <value>
        /// The fab view.
        /// </value>
        /// <example>
        /// <code>
        /// XAML
        /// <local:FabViewControl FabView="{Binding FabView}" ... />
        /// 
        /// Code
        /// public ContentView FabView { get; } = new ContentView { ... };
        /// </code>
        /// </example>
        public static readonly BindableProperty FabViewProperty =
            BindableProperty.Create(nameof(FabView), typeof(View),
                typeof(FabViewControl), null,
                BindingMode.OneWay, propertyChanged: OnFabViewPropertyChanged);

        public View FabView {
            get => (View)GetValue(FabViewProperty);
            set => SetValue(FabViewProperty, value);
        }
        
        /// <summary>
        /// Activation fades in and slides along Y; the slide may be filtered out by
        /// DefaultActivateAnimation.
        /// </summary>
        private readonly IList<AnimationDefinition> defaultActivateAnimation = new List<AnimationDefinition>() {
            new DefaultFabActivateFadeAnimation(),
            new DefaultFabActivateTranslateYAnimation()
        };

        /// <summary>
        /// Gets or sets a value indicating whether to [hide on deactivation].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [hide on deactivation]; otherwise, <c>false</c>.
        /// </value>
        public static readonly BindableProperty HideOnDeactivationProperty =
            BindableProperty.Create(nameof(HideOnDeactivation), typeof(bool), typeof(FabViewControl),
                true, BindingMode.OneWay);

        public bool HideOnDeactivation {
            get => (bool) GetValue(HideOnDeactivationProperty);
            set => SetValue(HideOnDeactivationProperty, value);
        }

        #endregion

        #region method

        protected override void WireupCommand() {

        }

        /// <summary>
        /// Runs in the base constructor before this class's property values are assigned, so
        /// HideOnDeactivation is at its default (true) here. Opacity is always reset to 0 so the
        /// next show can fade in.
        /// </summary>
        protected override void SetupReadyForShow() {
            if (HideOnDeactivation) {
                // Y translation is reset only when the FAB is fully hidden on deactivation;
                // otherwise it keeps its offset.
                TranslationY = 0;
            }

            Opacity = 0;
        }

        #endregion
        
        #region static

        private static void OnFabViewPropertyChanged(BindableObject bindable, object oldvalue, object newvalue) {
            // A null view leaves the current content in place.
            if (newvalue == null) {
                return;
            }

            if (!(bindable is FabViewControl control) || !(newvalue is View viewContent)) {
                throw new ArgumentException($"{nameof(FabViewControl)} {nameof(FabView)} misconfiguration");
            }

            control.SetContent(viewContent);
        }

        #endregion

        #region base

        private readonly IList<AnimationDefinition> defaultDeactivateAnimation = new List<AnimationDefinition>() {
            new DefaultFabDeactivateFadeAnimation(),
            new DefaultFabDeactivateTranslateYAnimation()
        };

        private void SetContent(View view) {
            Content = view;
        }

        /// <summary>
        /// Gets default activate animation definitions.
        /// </summary>
        /// <value>
        /// The default activate animation.
        /// </value>
        public override IList<AnimationDefinition> DefaultActivateAnimation =>
            defaultActivateAnimation.Where(x => HideOnDeactivation || TranslationY == 0 || !(x is TranslateYAnimation)).ToList();

        /// <summary>
        /// Gets default deactivate animation.
        /// </summary>
        /// <value>
        /// The default deactivate animation.
        /// </value>
        public override IList<AnimationDefinition> DefaultDeactivateAnimation =>
            defaultDeactivateAnimation.Where(x => HideOnDeactivation || !(x is TranslateYAnimation)).ToList();

        #endregion

    }
}
