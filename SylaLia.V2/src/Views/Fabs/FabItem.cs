/*
 * Defines one action item: a circular icon control whose glyph, color, badge, command and command
 * parameter are bound back to the item's own properties. While not shown the item sits at 0.3
 * opacity, and its default show and hide animations are single fades.
 */
using SylaLia.Plugin.IconFont;
using SylaLia.V2.Views.Animations;
using SylaLia.V2.Views.Controls;
using Serilog;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Fabs
{
    public class FabItem : FabItemBase
    {
        public static readonly BindableProperty IconGlyphProperty = BindableProperty.Create(
            nameof(IconGlyph),
            typeof(CampusIcon),
            typeof(FabItem));

        public static readonly BindableProperty ShowBadgeProperty = BindableProperty.Create(
            nameof(ShowBadge),
            typeof(bool),
            typeof(FabItem));

        public FabItem()
        {
            SetContent();
        }

        public CampusIcon IconGlyph
        {
            get => (CampusIcon) GetValue(IconGlyphProperty);
            set => SetValue(IconGlyphProperty, value);
        }

        public bool ShowBadge
        {
            get => (bool) GetValue(ShowBadgeProperty);
            set => SetValue(ShowBadgeProperty, value);
        }

        private void SetContent()
        {
            Content = new TouchableIconControl
            {
                IsCircle = true,
                InnerPadding = 12,
            };
            // The bindings use this item as their source, so setting IconGlyph, Color or ShowBadge
            // on the item updates the icon without needing a BindingContext.
            Content.SetBinding(TouchableIconControl.IconGlyphProperty, new Binding(nameof(IconGlyph), source: this));
            Content.SetBinding(TouchableIconControl.ColorProperty, new Binding(nameof(Color), source: this));

            Content.SetBinding(TouchableIconControl.ShowBadgeProperty, new Binding(nameof(ShowBadge), source: this));
        }

        protected override void WireupCommand()
        {
            // If Content has been replaced by another kind of view, no command binding is made.
            if (Content is TouchableIconControl touchableIconControl)
            {
                touchableIconControl.SetBinding(TouchableIconControl.ItemCommandProperty, new Binding(nameof(Command), source: this));
                touchableIconControl.SetBinding(TouchableIconControl.ItemCommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
            }
        }

        protected override void SetupReadyForShow()
        {
            // Leaves the item dimmed rather than fully invisible while it is not shown.
            Opacity = 0.3;
        }

        /// <summary>
        /// Each read builds a new list holding a new animation instance.
        /// </summary>
        public override System.Collections.Generic.IList<AnimationDefinition> DefaultActivateAnimation =>
            new System.Collections.Generic.List<AnimationDefinition>
            {
                new DefaultFabActivateFadeAnimation()
            };

        public override System.Collections.Generic.IList<AnimationDefinition> DefaultDeactivateAnimation =>
            new System.Collections.Generic.List<AnimationDefinition>
            {
                new DefaultFabDeactivateFadeAnimation()
            };
    }
}
