/*
 * A toast banner built on the floating-action base: showing it slides it in from the left edge and
 * fades it up, and hiding it slides it back out and fades it down. Show chooses a style by toast
 * type, sets the icon and text, activates the banner if it is hidden, and may start an Rx timer
 * that calls Hide on the main thread. ActiveFabsChangedEventHandler moves the banner up or down to
 * fit around other active fabs. That vertical move uses its own animation token, so it never
 * aborts the show or hide animation. Activate and Deactivate act only when Active already holds
 * the target state, so callers must set Active first.
 */
using SylaLia.V2.Services;
using SylaLia.V2.Views.Animations;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.Plugin.IconFont;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Fabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FabToast : Fab, IToast
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(FabToast), default(string), BindingMode.OneWay);

        /// <summary>
        /// The change callback parses the new value's text form and writes it back through the
        /// AnimationDuration property.
        /// </summary>
        public static readonly BindableProperty AnimationDurationProperty =
            BindableProperty.Create("AnimationDuration", typeof(uint), typeof(FabToast), DefaultAnimationDuration, BindingMode.OneTime, propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((FabToast)bindable).AnimationDuration = uint.Parse(newValue.ToString());
            });

        public static readonly BindableProperty PanelColorProperty =
            BindableProperty.Create("PanelColor", typeof(Color), typeof(FabToast), Color.Default, BindingMode.OneWay);

        public static readonly BindableProperty ForegroundColorProperty =
            BindableProperty.Create("ForegroundColor", typeof(Color), typeof(FabToast), Color.Default, BindingMode.OneWay);

        public static readonly BindableProperty IconGlyphProperty = BindableProperty.Create("IconGlyph",
            typeof(CampusIcon), typeof(FabToast), CampusIcon.Menu, BindingMode.OneWay);

        public static readonly BindableProperty PositiveStyleProperty =
            BindableProperty.Create("PositiveStyle", typeof(Style), typeof(FabToast), null, BindingMode.OneWay);

        public static readonly BindableProperty NegativeStyleProperty =
            BindableProperty.Create("NegativeStyle", typeof(Style), typeof(FabToast), null, BindingMode.OneWay);

        /// <summary>
        /// Puts the banner one margin above the bottom safe area, e.g. height 800 and safe area 34
        /// give 800 - (34 + 48 + 24) = 694.
        /// </summary>
        private static double DefaultToastYPosition => LayoutEx.Height - (LayoutEx.BottomSafeArea + defaultToastHeight + defaultToastMargin);
        /// <summary>
        /// Negative, so it lifts the banner by one height plus one margin, i.e. -72, to clear the
        /// slot used by another fab.
        /// </summary>
        private static double DefaultToastYSlideRange => -(defaultToastHeight + defaultToastMargin);

        private const double defaultToastMargin = 24;
        private const double defaultToastHeight = 48;

        /// <summary>
        /// Used only by SlideVertical, kept apart from FabAnimationToken so vertical moves and
        /// show/hide animations can overlap.
        /// </summary>
        private readonly string AdaptAnimationToken = "FabToastAnimation";
        private readonly IList<AnimationDefinition> activateAnimation = new List<AnimationDefinition>
        {
            new DefaultToastActivateTranslateXAnimation(),
            new FadeAnimation
            {
                Opacity = 1,
                EasingType = EasingType.CubicInOut
            }
        };

        /// <summary>
        /// Fades back to 0.2, the same opacity the constructor starts with.
        /// </summary>
        private readonly IList<AnimationDefinition> deactivateAnimation = new List<AnimationDefinition>
        {
            new DefaultToastDeactivateTranslateXAnimation(),
            new FadeAnimation
            {
                Opacity = 0.2,
                EasingType = EasingType.CubicInOut
            }
        };

        private IDisposable autoHideSubscription;


        public FabToast()
        {
            InitializeComponent();

            // Spans the full layout width at the default bottom position, 48 units tall.
            AbsoluteLayout.SetLayoutBounds(this, new Rectangle(0, DefaultToastYPosition, LayoutEx.Width, defaultToastHeight));

            // Starts parked off-screen to the left and ignores touches.
            InputTransparent = true;
            TranslationX = -LayoutEx.Width;
            Opacity = 0.2;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Declared with new, so code that holds the banner as a plain Fab reads the base member
        /// instead of this bindable one.
        /// </summary>
        public new uint AnimationDuration
        {
            get => (uint)GetValue(AnimationDurationProperty);
            set => SetValue(AnimationDurationProperty, value);
        }

        public Color PanelColor
        {
            get => (Color)GetValue(PanelColorProperty);
            set => SetValue(PanelColorProperty, value);
        }

        public Color ForegroundColor
        {
            get => (Color)GetValue(ForegroundColorProperty);
            set => SetValue(ForegroundColorProperty, value);
        }

        public CampusIcon IconGlyph
        {
            get => (CampusIcon)GetValue(IconGlyphProperty);
            set => SetValue(IconGlyphProperty, value);
        }

        public Style PositiveStyle
        {
            get => (Style)GetValue(PositiveStyleProperty);
            set => SetValue(PositiveStyleProperty, value);
        }

        public Style NegativeStyle
        {
            get => (Style)GetValue(NegativeStyleProperty);
            set => SetValue(NegativeStyleProperty, value);
        }

        public override void ActiveFabsChangedEventHandler(object sender, IEnumerable<Fab> activeFabs)
        {
            // Counts active fabs other than this one. With none, the banner returns to its base
            // row. With exactly one, it lifts by the slide range. With two or more, it keeps its
            // current position.
            switch (activeFabs.Count(x => x != this))
            {
                case 0:
                    SlideVertical(true);
                    break;
                case 1:
                    SlideVertical(false);
                    break;
            }
        }

        private void SlideVertical(bool toSingleMode)
        {
            var toTranslateValue = toSingleMode ? 0 : DefaultToastYSlideRange;

            // Equal is a helper comparison; if the banner is already at the target offset, nothing
            // is done.
            if (TranslationY.Equal(toTranslateValue))
            {
                return;
            }

            // While parked off-screen the banner is not visible, so the offset is set at once
            // without animating.
            if (TranslationX.Equal(-LayoutEx.Width))
            {
                TranslationY = toTranslateValue;
                return;
            }

            var translateAnimation = new TranslateYAnimation
            {
                TranslationY = toTranslateValue,
                EasingType = toSingleMode ? EasingType.SinInOut : EasingType.SinOut
            };

            // Runs at a 16 ms frame rate for AnimationDuration milliseconds under the
            // vertical-slide token.
            translateAnimation.GetAnimationFor(this).Commit(this, AdaptAnimationToken, 16, AnimationDuration);
        }

        public override void Activate()
        {
            // Show sets Active to true before calling this; if Active is false the method does
            // nothing.
            if (!Active)
            {
                return;
            }

            // Stops any hide animation still running so the two do not fight over TranslationX and
            // Opacity.
            if (this.AnimationIsRunning(FabAnimationToken))
            {
                this.AbortAnimation(FabAnimationToken);
            }

            var fabAnimation = new Xamarin.Forms.Animation();

            foreach (var animation in activateAnimation)
            {
                // Each definition runs over its own BeginAt to EndAt fraction of one combined
                // animation.
                fabAnimation.Add(animation.BeginAt, animation.EndAt, animation.GetAnimationFor(this));
            }

            fabAnimation.Commit(this, FabAnimationToken, 16, AnimationDuration, finished: (d1, wasCancelled) =>
            {
            });
        }

        public override void Deactivate()
        {
            // Hide clears Active first; if Active is still true the method does nothing.
            if (Active)
            {
                return;
            }

            if (this.AnimationIsRunning(FabAnimationToken))
            {
                this.AbortAnimation(FabAnimationToken);
            }

            var fabAnimation = new Xamarin.Forms.Animation();

            foreach (var animation in deactivateAnimation)
            {
                fabAnimation.Add(animation.BeginAt, animation.EndAt, animation.GetAnimationFor(this));
            }

            fabAnimation.Commit(this, FabAnimationToken, 16, AnimationDuration, finished: (d1, wasCancelled) =>
            {
            });
        }

        /// <summary>
        /// Show toast with selected content and style
        /// </summary>
        public void Show(ToastRequest request)
        {
            // Cancels the previous request's timer so it cannot hide this newer toast early.
            autoHideSubscription?.Dispose();

            // Any other toast type throws here, before the banner's state changes.
            var targetStyle = request.ToastType switch
            {
                ToastType.Positive => PositiveStyle,
                ToastType.Negative => NegativeStyle,
                _ => throw new ArgumentOutOfRangeException()
            };

            if (Style != targetStyle)
            {
                Style = targetStyle;
            }

            // Without an icon in the request, the previous glyph stays.
            if (request.Icon.HasValue)
            {
                IconGlyph = request.Icon.Value;
            }

            Text = request.Text;

            // A banner that is already visible only swaps its content and does not replay the
            // entrance animation.
            if (!Active)
            {
                Active = true;
                OnActivatedStateChanged();
                Activate();
            }

            // A ShowTime of TimeSpan.MaxValue means no timer is started, so the toast stays until
            // Hide is called.
            if (request.ShowTime < TimeSpan.MaxValue)
            {
                // The timer fires on a background scheduler, so it is moved to the main thread
                // before Hide changes view properties.
                autoHideSubscription = Observable
                    .Timer(request.ShowTime)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(_ => Hide());
            }
        }

        /// <summary>
        /// Hide current toast
        /// </summary>
        public void Hide()
        {
            // A manual Hide also cancels any pending auto-hide timer.
            autoHideSubscription?.Dispose();

            // Calling Hide again while already hidden returns here without animating.
            if (!Active)
            {
                return;
            }

            // Clearing Active must come before Deactivate, which does nothing while Active is
            // true.
            Active = false;
            OnActivatedStateChanged();
            Deactivate();
        }
    }
}
