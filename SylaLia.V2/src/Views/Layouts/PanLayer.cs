/*
 * Turns a set of rectangular touch zones into a drag handle for an overlay view. SetPanZones
 * places one empty ContentView per zone. PrepareForPanControl attaches a single-finger pan
 * recognizer to each zone and wires two reactive pipelines. One springs the view back when a
 * gesture ends; the other moves the view with the drag at half speed and, once an intention's
 * threshold is crossed, asks the overlay to hide. Both pipelines share closure state, and the
 * constructor fills the zones before PrepareForPanControl can use them.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using static SylaLia.V2.Constants;
using SylaLia.V2.Views.Backdrop;
using SylaLia.V2.Views.Layouts;
using SylaLia.V2.Views.Overlays;
using Xamarin.Forms;
using ReactiveUI;
using ReactiveMarbles.ObservableEvents;
using System.Collections.Generic;
using Campus.Common.SharedHelpers.Extensions;

namespace SylaLia.V2.Views.Layouts
{
   public class PanLayer : BaseAbsoluteLayout
   {
      private static readonly string animationToken = "PanLayerAnimation";

      double _currentTranslationY = 0;
      IList<Rectangle> panZones;
      PanGestureRecognizer pan;
      double _panControlHeight;
      private double yCorrection;

      public PanLayer(PanLayerOptions options)
      {
         // The layer itself ignores touches so the content beneath stays usable, while its zone
         // children still receive them; Deactivate later cascades the transparency to the children
         // too.
         InputTransparent = true;
         CascadeInputTransparent = false;

         SetPanZones(options.Zones);
      }

      public void Activate() {
          if (CascadeInputTransparent) {
              CascadeInputTransparent = false;
          }
      }

      public void Deactivate() {
          CascadeInputTransparent = true;
      }

      double SetPanZones(IList<Rectangle> panZones)
      {
         this.panZones = panZones;

         if(panZones.IsNullOrEmpty())
            this.panZones = PanLayerOptions.DefaultPanLayerZones;

         // yCorrection is never positive. Example: zones at Y=-20 (height 40) and Y=10 (height 30)
         // give minY -20, yCorrection -20 and a control height of 40 - (-20) = 60.
         var minY = this.panZones.Min(z => z.Y);
         yCorrection = Math.Min(0, minY);
         _panControlHeight = this.panZones.Max(z => z.Y + z.Height) - minY;

         if (Children.NotNullAndAny())
            Children.Clear();

         AddPanZones();
         return yCorrection;
      }

      void AddPanZones()
      {
         foreach (var z in panZones)
         {
            var c = new ContentView();
            // Only X and width are proportional, so each zone spans a fraction of the layer's
            // width but keeps an absolute Y and height.
            Children.Add(c, z, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
         }
      }

      public void PrepareForPanControl(IBaseOverlay overlay)
      {
         var view = overlay.View;

         pan = new PanGestureRecognizer()
         {
            TouchPoints = 1
         };

         if (Children.IsNullOrEmpty() && this.panZones.NotNullAndAny())
            AddPanZones();

         foreach (var v in Children)
         {
            v.GestureRecognizers.Add(pan);
         }

         // Shared by both subscriptions: panStartedAt is the view's resting translation,
         // currentPanY is the damped drag offset, and inAction blocks dragging while a hide is
         // awaited.
         var currentPanY = 0;
         int panStartedAt = 0;
         var inAction = false;

         // When a gesture finishes, and after a 50 ms quiet period, the view springs back to its
         // resting translation over 300 ms unless a hide is in progress.
         pan.Events()
            .PanUpdated
            .Where(a => LayoutEx.IsFinished(a.StatusType))
            .Throttle(TimeSpan.FromMilliseconds(50))
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(async a =>
            {
               if (!inAction)
                  await view.TranslateTo(0, panStartedAt, 300, Easing.SpringOut);

               panStartedAt = 0;
            });

         pan.Events()
            .PanUpdated
            .Do(a =>
            {
               Serilog.Log.Logger.Debug("PanUpdated {0}, {1}, {2} ", a.StatusType, a.GestureId, inAction);
               if (a.StatusType != GestureStatus.Running)
                  currentPanY = 0;

               // Captures where the view sat when the finger went down, so offsets are applied
               // relative to it.
               if (a.StatusType == GestureStatus.Started)
                  panStartedAt = (int)view.TranslationY;
            })
            .Scan((delta: 0, current: 0),
               (delta, current) => current.StatusType == GestureStatus.Started ? (delta: 0, current: 0) :
                  LayoutEx.IsFinished(current.StatusType) ? (delta: (int)current.TotalY, current: (int)current.TotalY) : (((int)current.TotalY, delta.delta)))
            .Select(d =>
            {
               // Adds half the step using integer division. Example: TotalY 0, 10, 30 gives
               // (10-0)/2 = 5, then (30-10)/2 = 10, so currentPanY is 15; a 3-pixel step adds only
               // 1.
               currentPanY = currentPanY + ((d.delta - d.current) / 2);

               return currentPanY;
            })
            .Where(offset => offset != 0 && !inAction)
            .Select(offset =>
            {
               // Rebases the drag on the translation that triggered the action, so further
               // movement starts from zero again.
               PanAction RequestPanAction(PanIntentionOption option, int translation)
               {
                  panStartedAt = translation;
                  currentPanY = 0;
                  return option.Action;
               }

               var panTranslation = panStartedAt + offset;
               view.TranslationY = panTranslation;

               // Intentions are checked in list order and the first one whose direction and
               // threshold match wins. Positive offsets are downward; Hide looks at whether the
               // overlay sits at the bottom or top.
               foreach (var option in overlay.Options.Pan.Intentions)
               {
                  switch (option.Intention)
                  {
                     case PanIntention.Hide:
                        {
                           switch (overlay.Options.Position)
                           {
                              case OverlayPosition.Bottom:
                                 if (offset > 0 && Math.Abs(offset) > option.Threshold)
                                    return RequestPanAction(option, panTranslation);
                                 break;
                              case OverlayPosition.Top:
                                 if (offset < 0 && Math.Abs(offset) > option.Threshold)
                                    return RequestPanAction(option, panTranslation);
                                 break;
                           }
                        }
                        break;
                     case PanIntention.Up:
                        if (offset < 0 && Math.Abs(offset) > option.Threshold)
                           return RequestPanAction(option, panTranslation);
                        break;
                     case PanIntention.Down:
                        if (offset > 0 && Math.Abs(offset) > option.Threshold)
                           return RequestPanAction(option, panTranslation);
                        break;
                  }
               }

                return PanAction.None;
            })
            .Where(d => d != PanAction.None)
            .Subscribe(async action =>
            {
               Serilog.Log.Logger.Debug("PanUpdated Action {Action} ", action);
               // Any action other than None triggers HideRequest. A second action arriving while
               // one is awaited is dropped.
               if (inAction || overlay.HideRequest == null)
                  return;

               inAction = true;
               
               await overlay.HideRequest();

               panStartedAt = 0;
               inAction = false;

               // The command runs only after the hide completes, and only if it accepts
               // Unit.Default.
               if (action == PanAction.Command && overlay.Options.Pan.Command != null && overlay.Options.Pan.Command.CanExecute(Unit.Default))
                  Observable.Return(Unit.Default).InvokeCommand(overlay.Options.Pan.Command);
            });
      }

      public void UpdatePanControlTranslationWithCorrection(double layoutTranslation = 0)
      {
         // The default of 0 returns the layer to its laid-out position.
         TranslationY = layoutTranslation;
      }
   }
}
