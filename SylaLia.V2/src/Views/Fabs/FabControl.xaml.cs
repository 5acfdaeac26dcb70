/*
 * A round icon floating action button. It wraps a TouchableIconControl whose glyph, colours and
 * badge follow this control's properties, and WireupCommand sends Command and CommandParameter to
 * the icon's item command. Showing fades the button in, slides it, and rotates it from
 * InitRotation; hiding fades it out and slides it. HideOnDeactivation decides whether the slide
 * parts are kept. When it is false the button keeps its vertical position, and SetupReadyForShow
 * does not reset TranslationY.
 */
using System.Collections.Generic;
using System.Linq;
using SylaLia.V2.Views.Controls;
using Xamarin.Forms;
using Campus.Common.SharedHelpers;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.Plugin.IconFont;
using SylaLia.V2.Views.Animations;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Fabs
{
    public class FabControl : FabControlBase
    {
        /// <summary>
        /// The starting angle in degrees for the rotate-in. The field is static and writable, so a
        /// change affects every instance.
        /// </summary>
        public static double InitRotation = -60;

        public static readonly BindableProperty IconGlyphProperty = BindableProperty.Create("IconGlyph", typeof(CampusIcon), typeof(FabControl), default(CampusIcon), BindingMode.OneWay);
        public static readonly BindableProperty ShowBadgeProperty = BindableProperty.Create("ShowBadge", typeof(bool), typeof(FabControl), null, BindingMode.OneWay);
        /// <summary>
        /// Defaults to true, which means the button slides off when deactivated and slides back on
        /// when activated.
        /// </summary>
        public static readonly BindableProperty HideOnDeactivationProperty = BindableProperty.Create("HideOnDeactivation", typeof(bool), typeof(FabControl), true, BindingMode.OneWay);

        public CampusIcon IconGlyph
        {
            get => (CampusIcon) GetValue(IconGlyphProperty);
            set => SetValue(IconGlyphProperty, value);
        }

        public bool ShowBadge
        {
            get => (bool)GetValue(ShowBadgeProperty);
            set => SetValue(ShowBadgeProperty, value);
        }

        public bool HideOnDeactivation
        {
            get => (bool)GetValue(HideOnDeactivationProperty);
            set => SetValue(HideOnDeactivationProperty, value);
        }

        /// <summary>
        /// These base lists are filtered on each read by the properties below, and the filtering
        /// never changes them.
        /// </summary>
        readonly IList<AnimationDefinition> defaultActivateAnimation = new List<AnimationDefinition>
        {
            new DefaultFabActivateFadeAnimation(),
            new DefaultFabActivateTranslateYAnimation(),
            new DefaultFabActivateRotationAnimation()
        };

        readonly IList<AnimationDefinition> defaultDeactivateAnimation = new List<AnimationDefinition>
        {
            new DefaultFabDeactivateFadeAnimation(),
            new DefaultFabDeactivateTranslateYAnimation()
        };

        public FabControl()
        {
            SetContent();
        }

        void SetContent()
        {
            Content = new TouchableIconControl
            {
                IsCircle = true,
                InnerPadding = 16
            };
            
            Content.SetBinding(TouchableIconControl.IconGlyphProperty, new Binding("IconGlyph", BindingMode.OneWay, source: this));
            Content.SetBinding(TouchableIconControl.ColorProperty, new Binding("Color", BindingMode.OneWay, source: this));
            Content.SetBinding(TouchableIconControl.TintColorProperty, new Binding("TintColor", BindingMode.OneWay, source: this));
            Content.SetBinding(TouchableIconControl.ShowBadgeProperty, new Binding("ShowBadge", BindingMode.OneWay, source: this));
        }

        /// <summary>
        /// An item is kept when HideOnDeactivation is true, or when TranslationY is 0, or when the
        /// item is not a TranslateYAnimation. For example, with HideOnDeactivation false and
        /// TranslationY at -76, the result is the fade and the rotation. With TranslationY at 0,
        /// all three items are kept.
        /// </summary>
        public override IList<AnimationDefinition> DefaultActivateAnimation =>
            defaultActivateAnimation
                .Where(x => HideOnDeactivation || TranslationY == 0 || !(x is TranslateYAnimation))
                .ToList();

        /// <summary>
        /// With HideOnDeactivation false, only the fade remains, so the button fades out in place.
        /// </summary>
        public override IList<AnimationDefinition> DefaultDeactivateAnimation =>
            defaultDeactivateAnimation
                .Where(x => HideOnDeactivation || !(x is TranslateYAnimation))
                .ToList();

        protected override void WireupCommand()
        {
            // The bindings are made only while Content is still a TouchableIconControl. If Content
            // has been replaced with anything else, the command is not wired.
            if (Content is TouchableIconControl ctrl)
            {
                ctrl.SetBinding(TouchableIconControl.ItemCommandProperty, new Binding("Command", BindingMode.OneWay, source: this));
                ctrl.SetBinding(TouchableIconControl.ItemCommandParameterProperty, new Binding("CommandParameter", BindingMode.OneWay, source: this));
            }
        }

        protected override void SetupReadyForShow()
        {
            if (HideOnDeactivation)
                TranslationY = 0;

            // When HideOnDeactivation is false, the rotation resets only while Parent.IsDefault()
            // holds. Otherwise the rotate-in starts from the current angle.
            if (HideOnDeactivation || Parent.IsDefault())
                Rotation = InitRotation;

            // Opacity is always 0 here because the fade is never filtered out of the activate
            // list.
            Opacity = 0;
        }
    }
}
