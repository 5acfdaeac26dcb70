/*
 * A floating action button with a text label. It builds a rounded Button whose text, background
 * and text colour follow this control's Title, Color and TintColor properties, and it binds the
 * button's command in the WireupCommand override. Showing always slides the button vertically, and
 * it also fades only when PerformanceEx.IsLow is false. Hiding works the same way.
 * SetupReadyForShow puts the button back at its resting position, with a starting opacity that
 * matches whether the fade will run.
 */
using System.Collections.Generic;
using SylaLia.V2.Views.Animations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Fabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class ExtendedFabControl: FabControlBase
    {
        public static double DefaultExtendedFabWidth = 136;

        /// <summary>
        /// The default binding mode is OneTime, so an outside binding to Title copies its source
        /// only once. The inner Button binds to Title with OneWay, so a later direct set still
        /// updates the button text.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(ExtendedFabControl), string.Empty, BindingMode.OneTime);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public ExtendedFabControl()
        {
            SetContent();
        }

        void SetContent()
        {
            // 28 is half of Fab.DefaultFabHeight (56), so at that height the ends of the button
            // are fully round.
            Content = new Button
            {
                CornerRadius = 28
            };
            // Each binding uses this control as its source, so the button follows these properties
            // whatever its BindingContext is.
            Content.SetBinding(Button.TextProperty, new Binding("Title", BindingMode.OneWay, source: this));
            Content.SetBinding(BackgroundColorProperty, new Binding("Color", BindingMode.OneWay, source: this));
            Content.SetBinding(Button.TextColorProperty, new Binding("TintColor", BindingMode.OneWay, source: this));
        }

        protected override void WireupCommand()
        {
            Content.SetBinding(Button.CommandProperty, new Binding("Command", BindingMode.OneWay, source: this));
            Content.SetBinding(Button.CommandParameterProperty, new Binding("CommandParameter", BindingMode.OneWay, source: this));
        }

        public override IList<AnimationDefinition> DefaultActivateAnimation
        {
            get
            {
                // A new list is built on every read, so a caller may change the returned list
                // without affecting later reads.
                var animations = new List<AnimationDefinition>
                {
                    new DefaultFabActivateTranslateYAnimation()
                };

                // On low-performance devices only the slide runs.
                if (!PerformanceEx.IsLow)
                    animations.Add(new DefaultFabActivateFadeAnimation());

                return animations;
            }
        }

        public override IList<AnimationDefinition> DefaultDeactivateAnimation
        {
            get
            {
                var animations = new List<AnimationDefinition>
                {
                    new DefaultFabDeactivateTranslateYAnimation()
                };

                if (!PerformanceEx.IsLow)
                    animations.Add(new DefaultFabDeactivateFadeAnimation());

                return animations;
            }
        }

        protected override void SetupReadyForShow()
        {
            TranslationY = 0;
            // Opacity starts at 0 only when the fade animation is in the list. With IsLow set
            // there is no fade, so it starts at 1 and the button is not left invisible.
            Opacity = PerformanceEx.IsLow ? 1 : 0;
        }
    }
}
