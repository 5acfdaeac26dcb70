/*
 * Keeps a stack of overlay views above the page, over one black dimming layer that also catches
 * taps. Show adds an overlay once per concrete type, placing it off-screen after measuring it,
 * then slides it in while the dim fades up. Hide slides it back and may remove it. Each overlay's
 * state moves through ChangeState as Init, Added, Showing, Shown, Hiding, Hidden and Removed. The
 * dimming layer's InputTransparent is the shared block flag: cleared on a show, set again once no
 * overlay is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using Campus.Common.SharedHelpers;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Overlays;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Layouts
{
    public class OverlayHolderLayout : AbsoluteLayout
    {
        /// <summary>
        /// Children in add order; the dimming layer is not an overlay, so the last shown element
        /// here is the topmost shown overlay.
        /// </summary>
        public IEnumerable<IBaseOverlay> OverlayStack => Children?.OfType<IBaseOverlay>();

        public OverlayHolderLayout()
        {
            // The holder ignores touches itself, but with CascadeInputTransparent off its children
            // still receive them, so only overlays and a non-transparent dimming layer catch taps.
            InputTransparent = true;
            CascadeInputTransparent = false;
            var backgroundTap = new TapGestureRecognizer
            {
                Command = ReactiveCommand.CreateFromTask(async () =>
                {
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        // A tap on the dim closes only the topmost shown overlay; nothing happens
                        // when none is shown or that overlay is an IModalPage.
                        var lastShownOverlay = OverlayStack?.LastOrDefault(o => o.IsShown());
                        if (lastShownOverlay.IsDefault() || lastShownOverlay is IModalPage)
                        {
                            return;
                        }

                        // An overlay whose view model is a BaseOverlayVm is hidden through its
                        // HideCommand; any other goes straight to Hide.
                        if (((IViewFor)lastShownOverlay).ViewModel is BaseOverlayVm overlayVm)
                        {
                            await overlayVm.HideCommand.Execute();
                        }
                        else
                        {
                            await Hide(lastShownOverlay);
                        }
                    });
                })
            };
            overlayBackgroundLayer.GestureRecognizers.Add(backgroundTap);
            // Added first and sized to the full LayoutEx width and height, so overlays added later
            // draw above it.
            Children.Add(overlayBackgroundLayer,
                new Rectangle(0, 0, LayoutEx.Width, LayoutEx.Height));
        }

        public async Task Show(IBaseOverlay overlay)
        {
            // One instance per concrete type: if one is already present, the passed instance is
            // ignored and the existing one is animated in unless already shown.
            var suchOverlay = GetOverlayOfType(overlay);
            if (!suchOverlay.IsDefault())
            {
                if (!suchOverlay.IsShown())
                {
                    await AnimateOverlayShow(suchOverlay);
                }
                return;
            }
            AddOverlay(overlay);
            // AnimateOverlayShow reads the view's Height for the slide distance, and it runs only
            // after this 50 ms pause following the add.
            await Task.Delay(50);
            await AnimateOverlayShow(overlay);
        }

        private IBaseOverlay GetOverlayOfType(IBaseOverlay overlay)
        {
            // Exact type match, unlike Hide<TOverlay>, which also matches subclasses.
            return OverlayStack?.FirstOrDefault(o => o.GetType() == overlay.GetType());
        }

        public async Task Hide<TOverlay>() where TOverlay : IBaseOverlay
        {
            var suchOverlay = OverlayStack?.FirstOrDefault(o =>
            {
                var sub = o.GetType();
                return o is TOverlay || typeof(TOverlay).IsAssignableFrom(sub);
            });
            // Only the first match in child order is considered, so a shown match further on stays
            // visible if that first one is hidden.
            if (!suchOverlay.IsDefault() && suchOverlay.IsShown())
            {
                await Hide(suchOverlay);
            }
        }

        /// <summary>
        /// Reached from the background tap, Hide&lt;TOverlay&gt;, HideOverlays and each overlay's
        /// HideRequest.
        /// </summary>
        private async Task Hide(IBaseOverlay overlay)
        {
            await AnimateOverlayHide(overlay);
            Log.Logger.Debug("overlay.RemoveOnHide = {Value}", overlay.RemoveOnHide);
            // An overlay with RemoveOnHide = false stays in Children, hidden, and Show later
            // animates it in again without a fresh measure; one shown again while it slid out
            // stays too.
            if (overlay.RemoveOnHide && !overlay.IsShown())
            {
                RemoveOverlay(overlay);
            }
        }

        public async Task HideOverlays()
        {
            // Copied with ToList because Hide may remove children; hides run one after another, so
            // three shown overlays take about 3 × 500 ms.
            var shownOverlays = OverlayStack
                .Where(o => o.IsShown())
                .ToList();
            foreach (var overlay in shownOverlays)
            {
                await Hide(overlay);
            }
        }

        /// <summary>
        /// Comparing with true turns a null stack into false.
        /// </summary>
        public bool HasShownOverlays => OverlayStack?.Any(o => o.IsShown()) == true;

        /// <summary>
        /// Removes every overlay at once, without animation, and lifts the dimming.
        /// </summary>
        public void Cleanup()
        {
            // Copied first because RemoveOverlay changes Children; OnChildRemoved then disposes
            // each overlay.
            foreach (var overlay in OverlayStack.ToList())
            {
                RemoveOverlay(overlay);
            }
            overlayBackgroundLayer.Opacity = 0;
            ReleaseOverlayBlock();
        }

        /// <summary>
        /// Fewer than two shown means the overlay being hidden is the last one, so the dim fades
        /// with it: two shown gives 2 and keeps the dim, one gives 1.
        /// </summary>
        private bool NeedReleaseBlock => OverlayStack.Count(o => o.IsShown()) < 2;

        private void ReleaseOverlayBlock()
        {
            overlayBackgroundLayer.InputTransparent = true;
        }

        private async Task AnimateOverlayShow(IBaseOverlay overlay)
        {
            // Returns when CanShow is false or the overlay is already shown, so repeated Show
            // calls do not restart the slide.
            if (!overlay.CanShow() || overlay.IsShown())
            {
                return;
            }

            overlay.ChangeState(OverlayState.Showing);
            var overlayView = (View)overlay;
            overlay.View.IsVisible = true;

            BlockMainLayout();

            // animate overlay and overlayBackgroundLayer show
            var positionY = overlay.Options.Position switch
            {
                OverlayPosition.Bottom => -overlayView.Height,
                OverlayPosition.Center => 0,
                OverlayPosition.Top => overlay.ShowTranslation,
                OverlayPosition.Modal => -overlayView.Height,
                _ => throw new ArgumentOutOfRangeException(),
            };

            // Starts from 0, not the current TranslationY, so a show that interrupts a hide first
            // jumps back to the off-screen rest point.
            var animOverlayIn = new Animation(v => overlayView.TranslationY = v,
                0, positionY, Easing.CubicOut);
            // Starts from the current opacity, so showing a second overlay keeps the dim at 0.25
            // without flicker.
            var opacityStart = overlayBackgroundLayer.Opacity;
            var animBackgroundFadeIn = new Animation(
                v => overlayBackgroundLayer.Opacity = v,
                opacityStart, overlayBackgroundShowOpacity, Easing.CubicOut);
            // With a 500 ms length the slide takes the first 375 ms and the dim fades in over the
            // last 125 ms.
            var inAnim = new Animation();
            inAnim.Add(0, 0.75, animOverlayIn);
            inAnim.Add(0.75, 1, animBackgroundFadeIn);

            // Overlays share one animation token per view, so a show started while this overlay's
            // hide still runs cancels that hide, which finishes without reaching its end state.
            if (overlayView.AnimationIsRunning(overlayAnimationToken))
            {
                overlayView.AbortAnimation(overlayAnimationToken);
            }

            inAnim?.Commit(overlayView,
                overlayAnimationToken,
                length: overlayAnimationLength,
                finished: (d1, wasCancelled) =>
                {
                    // A cancelled show leaves the overlay in Showing.
                    if (!wasCancelled)
                    {
                        overlay.ChangeState(OverlayState.Shown);
                    }
                });
            // Waits the full length whether the animation finished or was cancelled.
            await Task.Delay((int)overlayAnimationLength);
        }

        private void BlockMainLayout()
        {
            if (overlayBackgroundLayer.InputTransparent)
            {
                overlayBackgroundLayer.InputTransparent = false;
            }
        }

        private async Task AnimateOverlayHide(IBaseOverlay overlay)
        {
            if (!overlay.IsShown())
            {
                return;
            }

            // Read before the state changes to Hiding, so this overlay still counts as shown.
            var needReleaseBlock = NeedReleaseBlock;
            overlay.ChangeState(OverlayState.Hiding);
            var overlayView = (View)overlay;
            // Bottom, Center and Top return to translation 0, their off-screen placement; Modal
            // moves down by its own height.
            var positionY = overlay.Options.Position switch
            {
                OverlayPosition.Bottom => 0,
                OverlayPosition.Center => 0,
                OverlayPosition.Top => 0,
                OverlayPosition.Modal => overlayView.Height,
                _ => throw new ArgumentOutOfRangeException(),
            };

            var animOverlayOut = new Animation(v => overlayView.TranslationY = v,
                overlayView.TranslationY, positionY, Easing.CubicOut);
            // For the last shown overlay the dim fades out during the first 25% (125 ms) and the
            // slide takes the rest; otherwise only the slide runs and the dim stays.
            var inAnim = needReleaseBlock
                ? new Animation
                {
                    {0, 0.25, new Animation(
                        v => overlayBackgroundLayer.Opacity = v,
                        overlayBackgroundLayer.Opacity,
                        0,
                        Easing.CubicIn)},
                    {0.25, 1, animOverlayOut}
                }
                : new Animation
                {
                    {0, 1, animOverlayOut}
                };
            // Committing on the shared token cancels this overlay's running show.
            inAnim.Commit(overlayView, overlayAnimationToken, length: overlayAnimationLength, finished: (d1, wasCancelled) =>
            {
                if (!wasCancelled)
                {
                    overlay.ChangeState(OverlayState.Hidden);
                }
                // Checked even when cancelled, so the block lifts as soon as no overlay reports
                // shown.
                if (!HasShownOverlays)
                {
                    ReleaseOverlayBlock();
                }
            });
            await Task.Delay((int)overlayAnimationLength);
        }

        private void AddOverlay(IBaseOverlay overlay)
        {
            overlay.ChangeState(OverlayState.Init);
            WireupOverlaySelfHide(overlay);
            var overlayView = overlay.View;

            var overlayHeight = 0.0;
            // Measured against the full layout with margins, with the height capped at
            // LayoutEx.Height: a 1000 request on an 800-high layout gives 800.
            var measure = overlayView.Measure(LayoutEx.Width, LayoutEx.Height, MeasureFlags.IncludeMargins);
            overlayHeight = Math.Min(LayoutEx.Height, measure.Request.Height);
            switch (overlay.Options.Position)
            {
                case OverlayPosition.Bottom:
                {
                    // Placed just below the bottom edge; its PanLayer is full height at the same
                    // start, shifted by YCorrection.
                    var overlayRect = overlayHeight;
                    Children.Add(overlayView,
                        new Rectangle(0, LayoutEx.Height, LayoutEx.Width,
                            overlayRect));
                    if (!overlay.PanLayer.IsDefault())
                    {
                        Children.Add(overlay.PanLayer, new Rectangle(0,
                            LayoutEx.Height + overlay.Options.Pan.YCorrection, LayoutEx.Width, LayoutEx.Height));
                    }

                    overlay.ChangeState(OverlayState.Added);
                }
                    break;
                case OverlayPosition.Top:
                    // Placed one full layout height above the top edge, at full height.
                    Children.Add(overlayView,
                        new Rectangle(0, -LayoutEx.Height, LayoutEx.Width,
                            LayoutEx.Height));

                    if (!overlay.PanLayer.IsDefault())
                    {
                        Children.Add(overlay.PanLayer, new Rectangle(0,
                            0 + overlay.Options.Pan.YCorrection, LayoutEx.Width, LayoutEx.Height));
                    }

                    overlay.ChangeState(OverlayState.Added);
                    break;
                default:
                    // Any other position throws before anything is added.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void WireupOverlaySelfHide(IBaseOverlay overlay)
        {
            // Lets the overlay close itself through the same Hide path, including removal when
            // RemoveOnHide is set.
            overlay.HideRequest = () => Hide(overlay);
        }

        private void RemoveOverlay(IBaseOverlay overlay)
        {
            // Removes every child of the same concrete type, not only this instance, together with
            // each one's PanLayer.
            var sameTypeChildren = Children.Where(o => o.GetType() == overlay.GetType()).ToArray();
            if (sameTypeChildren.IsNullOrEmpty())
            {
                return;
            }
            foreach (var child in sameTypeChildren)
            {
                var childOverlay = (IBaseOverlay) child;
                if (!childOverlay.PanLayer.IsDefault())
                {
                    Log.Logger.Debug("overlay.PanLayer is removing");
                    Children.Remove(childOverlay.PanLayer);
                }

                Log.Logger.Debug("overlay view is removing");
                Children.Remove(child);
            }
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            // Every removed overlay is disposed and marked Removed, whether it left through Hide,
            // Cleanup or another removal.
            if (child is IBaseOverlay overlay)
            {
                overlay.Dispose();
                overlay.ChangeState(OverlayState.Removed);
            }

            base.OnChildRemoved(child, oldLogicalIndex);
        }

        /// <summary>
        /// Black layer whose opacity is the dim and whose InputTransparent marks whether the page
        /// is blocked.
        /// </summary>
        readonly ContentView overlayBackgroundLayer = new ContentView()
        {
            InputTransparent = true,
            Opacity = 0,
            BackgroundColor = Color.Black
        };

        readonly string overlayAnimationToken = "OverlayHolderLayoutAnimation";
        readonly double overlayBackgroundShowOpacity = 0.25;
        /// <summary>
        /// Milliseconds; also cast to int for each Task.Delay.
        /// </summary>
        readonly uint overlayAnimationLength = 500;
    }
}
