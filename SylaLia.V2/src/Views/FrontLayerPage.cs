/*
 * Makes a page into a two-layer backdrop: a front layout slides vertically between Y anchors over
 * a transparent background layer. Drags on pan zones, scrolling inside the front layout,
 * background taps and the back button all move it. Bindable wire-up properties supply the content,
 * the anchors and the zones; their change handlers check the values and store them. Once both the
 * content and well-formed anchors exist, the front layout is placed at the appearing anchor. Step
 * moves go through TranslationCommand, which animates under one shared animation token, while
 * releasing a drag snaps straight to the nearest anchor and repositions the pan strip over the
 * layout's top edge.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Services;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Backdrop;
using SylaLia.V2.Views.Layouts;
using SylaLia.V2.Views.Overlays;
using ReactiveMarbles.ObservableEvents;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    /// <summary>
    /// Translation values are TranslationY offsets of the front layout, so a larger anchor puts the
    /// layout lower on screen; Up moves toward smaller values and Down toward larger ones.
    /// </summary>
    public class FrontLayerPage<TViewModel> : HeaderPage<TViewModel> where TViewModel : class, IBaseVm
    {
        /// <summary>
        /// OneTime binding, so the content is normally set once; the handler accepts only a
        /// wired-up FrontLayoutView and throws for anything else.
        /// </summary>
        public static readonly BindableProperty FrontLayoutContentWireUpProperty = BindableProperty.Create(nameof(FrontLayoutContentWireUp)
                                                                                                         , typeof(View)
                                                                                                         , typeof(FrontLayerPage<>)
                                                                                                         , defaultValue: null
                                                                                                         , defaultBindingMode: BindingMode.OneTime
                                                                                                         , propertyChanged: OnFrontLayoutContentWireUpPropertyChanged);

        public View FrontLayoutContentWireUp
        {
            get => GetValue(FrontLayoutContentWireUpProperty) as View;
            set => SetValue(FrontLayoutContentWireUpProperty, value);
        }
        
        /// <summary>
        /// Its change handler throws unless at least two anchors are supplied; the single-anchor
        /// default is only the property's initial value.
        /// </summary>
        public static readonly BindableProperty PanAnchorsWireUpProperty = BindableProperty.Create(nameof(PanAnchorsWireUp)
                                                                                                   , typeof(PanAnchor[])
                                                                                                   , typeof(FrontLayerPage<>)
                                                                                                 ,defaultValue: new PanAnchor[] {new PanAnchor(){Value = 0}}
                                                                                                   , defaultBindingMode: BindingMode.OneWay
                                                                                                   , propertyChanged: OnPanAnchorsChanged);

        /// <summary>
        /// A drag that moves more than this many units from its start, without hitting an edge, is
        /// turned into one Down step of TranslationCommand; the next field does the same for Up.
        /// </summary>
        private static double _translationBottomThreshold = 32;
        private static double _translationTopThreshold = 32;
        
        /// <summary>
        /// Anchor Y values kept in the order they were supplied; the Up and Down steps search this
        /// array in order, so ascending order makes them move to the adjacent anchor.
        /// </summary>
        protected double[] PanAnchors;

        /// <summary>
        /// Resting position used when content or anchors are applied and by the back button; it
        /// stays 0 until SetPanAnchors completes.
        /// </summary>
        protected double AppearingAnchor;
        private double _minAnchor;
        private double _maxAnchor;
        public PanAnchor[] PanAnchorsWireUp
        {
            get => GetValue(PanAnchorsWireUpProperty) as PanAnchor[];
            set => SetValue(PanAnchorsWireUpProperty, value);
        }

        /// <summary>
        /// Either this or SetPanAnchors can run first: whichever completes the pair applies the
        /// appearing translation.
        /// </summary>
        private static void OnFrontLayoutContentWireUpPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is FrontLayerPage<TViewModel> frontLayer && newvalue is FrontLayoutView frontLayoutView && frontLayoutView.IsWiredUp())
                frontLayer.SetFrontLayoutContent(frontLayoutView);
            else
                throw new System.ArgumentException("FrontLayerPage FrontLayoutContent misconfiguration");
        }

        /// <summary>
        /// Rejects non-arrays and arrays with fewer than two anchors by throwing, so a bad binding
        /// fails loudly instead of leaving the page without a pan range.
        /// </summary>
        private static void OnPanAnchorsChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is FrontLayerPage<TViewModel> frontLayer && newvalue is PanAnchor[] panAnchors && panAnchors.Length >= 2)
                frontLayer.SetPanAnchors(panAnchors);
            else
                throw new System.ArgumentException("FrontLayerPage TranslationAnchors misconfiguration");
        }

        /// <summary>
        /// An empty or non-array value throws; a valid one replaces the pan zone views and rewires
        /// the gesture recognizer.
        /// </summary>
        private static void OnPanZonesChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is FrontLayerPage<TViewModel> frontLayer && newvalue is Rectangle[] panZones && panZones.Length >= 1)
                frontLayer.SetPanZones(panZones);
            else
                throw new System.ArgumentException("FrontLayerPage PanZonesWireUp misconfiguration");
        }

        private double CurrentTranslationY => FrontLayout.TranslationY;

        static int _panControlHeight = 72;
        /// <summary>
        /// Default zone: X of 0.5 and width of 0.35 are proportional (horizontally centred, 35%
        /// wide), while Y 0 and height 72 are absolute, matching the flags in AddPanZones.
        /// </summary>
        public Rectangle[] PanZones = { new Rectangle(0.5, 0, 0.35, _panControlHeight) };

        public static readonly BindableProperty PanZonesWireUpProperty = BindableProperty.Create(nameof(PanZonesWireUp)
                                                                                                 , typeof(Rectangle[])
                                                                                                 , typeof(FrontLayerPage<>)
                                                                                                 , defaultValue: new[] { Rectangle.Zero }
                                                                                                 , defaultBindingMode: BindingMode.OneWay
                                                                                                 , propertyChanged: OnPanZonesChanged);

        public Rectangle[] PanZonesWireUp
        {
            get => GetValue(PanZonesWireUpProperty) as Rectangle[];
            set => SetValue(PanZonesWireUpProperty, value);
        }

        /// <summary>
        /// Gesture state shared by the drag pipeline, the release handler and the command
        /// animation; _panStartedAt is the translation a drag is measured from.
        /// </summary>
        double _panRange;
        double _panControlHeightRatio;
        double _panStartedAt;
        int _panGestureId;
        bool _panGestureIsRunning;
        /// <summary>
        /// Accumulated half-speed drag since the last reset; it is reset by each animation tick, by
        /// any non-Running gesture event and whenever a threshold step fires.
        /// </summary>
        volatile int _currentPanY;
        /// <summary>
        /// Becomes true only when SetPanAnchors gets past the -1 check, so min, max and appearing
        /// anchors are valid before anything uses them.
        /// </summary>
        bool _panAnchorsAreWellFormed = false;

        PanGestureRecognizer _pan;
        public AbsoluteLayout PanLayer;
        ContentView backgroundLayer;

        public FrontLayerPage()
        {
            // The layer itself lets touches through while CascadeInputTransparent false keeps its
            // child pan zones touchable.
            PanLayer = new BaseAbsoluteLayout()
                      { InputTransparent = true
                      , CascadeInputTransparent = false
                      };

            // Starts transparent to input; TranslationCommand enables it only when moving to the
            // minimum anchor, so taps reach it only then.
            backgroundLayer = new ContentView()
                             { InputTransparent = true
                             , BackgroundColor = Color.Transparent
                             };
        }

        public FrontLayoutView FrontLayout { get; private set; }

        public ReactiveCommand<PanIntention, PanIntention> TranslationCommand { get; set; }

        /// <summary>
        /// Every path returns true, so the platform's default back handling never runs; each press
        /// either closes overlays, steps toward the appearing anchor, runs the custom action or
        /// pops through NavigationService.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if(CheckAndHidePendingOverlays()) return true;

            // Example: anchors 0, 300, 600 with appearing 300 and the layout at 600: Up moves it
            // to 300; a second press then falls through to the custom action or navigation.
            if(CurrentTranslationY > AppearingAnchor)
            {
                TranslationCommand.Execute(PanIntention.Up).Subscribe();
                return true;
            }
            
            if(CurrentTranslationY < AppearingAnchor)
            {
                TranslationCommand.Execute(PanIntention.Down).Subscribe();
                return true;
            }
            
            if (CustomBackButtonAction())
                return true;

            NavigationService.Navigate(NavigationRequest.Pop());
            return true;
        }

        /// <summary>
        /// Compensation is set before layout so the new content is sized for the appearing
        /// position; PrepareForPanControl must run before any back press because
        /// OnBackButtonPressed executes TranslationCommand.
        /// </summary>
        void SetFrontLayoutContent(FrontLayoutView view)
        {
            FrontLayout = view;

            if(_panAnchorsAreWellFormed)
                SetTranslationCompensationToAppearing();

            PrepareForPanControl();

            rootLayout.AddOrReplaceInMain(backgroundLayer, LayoutEx.HeightTopSafeRect);
            rootLayout.AddOrReplaceInMain(FrontLayout, LayoutEx.HeightTopSafeRect);
            rootLayout.AddOrReplaceInMain(PanLayer, LayoutEx.HeightTopSafeRect);

            // The translation is applied after the layers are added; if anchors arrive later,
            // SetPanAnchors applies it instead through VerifyIfNeedPerformAppearingTranslation.
            if(_panAnchorsAreWellFormed)
                SetElementTranslationToAppearing();
        }

        void SetTranslationCompensationToAppearing()
        {
            // The minimum anchor is passed as the base height so the compensation is taken against
            // the most expanded position.
            SetTranslationCompensation(AppearingAnchor, _minAnchor);
        }

        void SetElementTranslationToAppearing()
        {
            _panControlHeightRatio = _panControlHeight / LayoutEx.HeightTopAndBottomSafe;
            FrontLayout.TranslationY = AppearingAnchor;
            UpdatePanControlTranslationWithCorrection(AppearingAnchor);
        }

        /// <summary>
        /// All Y values are stored even when the appearing anchor turns out to be -1 and the method
        /// returns early without marking the anchors well formed.
        /// </summary>
        void SetPanAnchors(PanAnchor[] panAnchors)
        {
            PanAnchors = panAnchors.Select(a => a.Y).ToArray();

            var appearingAnchor = panAnchors.FirstOrDefault(a => a.Appearing);

            if(Math.Abs(appearingAnchor.Y - (-1)) < double.Epsilon)  // appearing anchor -1;
                return;

            // FirstOrDefault yields the default struct when no anchor is marked Appearing, so the
            // first supplied anchor becomes the appearing one.
            if (appearingAnchor.IsDefaultStruct())
                appearingAnchor = panAnchors.First();

            AppearingAnchor = appearingAnchor.Y;
            _minAnchor = PanAnchors.Min();
            _maxAnchor = PanAnchors.Max();

            // Example: anchors 0, 300, 600 give min 0, max 600 and a range of 600.
            _panRange = _maxAnchor - _minAnchor;
            _panAnchorsAreWellFormed = true;
            // Only acts when content already exists and is not yet at the appearing anchor, so
            // repeated anchor updates do not re-snap a correctly placed layout.
            VerifyIfNeedPerformAppearingTranslation();
        }

        /// <summary>
        /// Old zone views are cleared before adding new ones; if the recognizer already exists it
        /// is attached to each new zone, otherwise PrepareForPanControl attaches it later.
        /// </summary>
        void SetPanZones(Rectangle[] panZones)
        {
            PanZones = panZones;

            if(PanLayer.Children.NotNullAndAny())
                PanLayer.Children.Clear();

            AddPanZones();

            if (_pan != null)
                foreach (var v in PanLayer.Children)
                    v.GestureRecognizers.Add(_pan);
        }

        void AddPanZones()
        {
            foreach(var z in PanZones)
            {
                var zone = new ContentView();
                // The flags make X and width proportional while Y and height stay absolute.
                PanLayer.Children.Add(zone, z, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional);
            }
        }

        void VerifyIfNeedPerformAppearingTranslation()
        {
            // Tolerant comparison avoids re-applying the translation when the layout already sits
            // at the appearing anchor within rounding.
            if (FrontLayout == null || FrontLayout.TranslationY.IsAboutEquals(AppearingAnchor)) return;

            SetTranslationCompensationToAppearing();
            SetElementTranslationToAppearing();
        }

        /// <summary>
        /// Builds TranslationCommand and three input pipelines that feed it, plus the release snap;
        /// called once per content assignment from SetFrontLayoutContent.
        /// </summary>
        void PrepareForPanControl()
        {
            var animationToken = "TranslationCommandAnimation";

            TranslationCommand = ReactiveCommand.CreateFromObservable(
                (PanIntention direction) =>
                Observable.Create<PanIntention>(
                        async o =>
                        {
                            // A new step aborts any running step animation so the new target
                            // starts from the current translation.
                            if (this.AnimationIsRunning(animationToken))
                                this.AbortAnimation(animationToken);

                            double currentTranslation = FrontLayout.TranslationY;
                            double translation = 0;

                            switch (direction)
                            {
                                case PanIntention.Up:
                                    // When above the minimum some smaller anchor always exists, so
                                    // the search finds one. Example: anchors 0, 300, 600 at 450:
                                    // Up gives 300 and Down gives 600.
                                    translation = CurrentTranslationY <= _minAnchor ?
                                                      _minAnchor :
                                                      PanAnchors.LastOrDefault(t => t < CurrentTranslationY);
                                    break;
                                case PanIntention.Down:
                                    translation = CurrentTranslationY >= _maxAnchor ?
                                                      _maxAnchor :
                                                      PanAnchors.FirstOrDefault(t => t > CurrentTranslationY);
                                    break;
                                // None completes at once without moving anything.
                                case PanIntention.None:
                                    o.OnNext(direction);
                                    o.OnCompleted();
                                    return;
                            }

                            // Example: target 0 with min 0 makes the background take taps; any
                            // target farther than 1 unit from min lets touches through again.
                            backgroundLayer.InputTransparent = Math.Abs(translation - _minAnchor) > 1;

                            // В случае, если это "схлопывание до минимального значения", то компенсация будет анимироваться
                            bool animateCompensator = FrontLayout.ScrollInCompensatorZone
                                                      && currentTranslation - translation < 0;

                            // When the compensator is not animated it is applied in one step
                            // before the move starts.
                            if (!animateCompensator)
                                // Присуждаем анимируемому translation корректирующий отступ
                                SetTranslationCompensation(translation);

                            // Анимируем translation
                            var anim = new Xamarin.Forms.Animation(v =>
                                                                   {
                                                                       // Each tick also resets the drag baseline so a drag
                                                                       // in progress continues from the animated position.
                                                                       FrontLayout.TranslationY = v;
                                                                       _panStartedAt = v;
                                                                       _currentPanY = 0;
                                                                   },
                                                                   currentTranslation,
                                                                   translation,
                                                                   Math.Abs(currentTranslation - translation) < 256
                                                                       ? Easing.SpringOut
                                                                       : Easing.CubicOut);
                            // Совершаем анимацию
                            anim.Commit(this, animationToken, 16, 300,
                                        finished: (d, b) =>
                                                  {
                                                      // The pan strip is repositioned only when no drag is
                                                      // active, so it does not jump under the user's
                                                      // finger.
                                                      if(_panGestureId == -1 || !_panGestureIsRunning)
                                                          UpdatePanControlTranslationWithCorrection();

                                                      // Otherwise the compensation eases from its current
                                                      // value to the target over 250 ms once the move has
                                                      // finished.
                                                      if(!animateCompensator) return;

                                                      // В случае если компенсация должна быть анимирована
                                                      double currentCompensation =
                                                          FrontLayout.GetCurrentCompensation();
                                                      var animComp = new Xamarin.Forms.Animation(
                                                          v => SetTranslationCompensation(v),
                                                          currentCompensation,
                                                          translation,
                                                          Easing.CubicOut);
                                                      animComp.Commit(this,
                                                                      "compensatorResizeAnimation",
                                                                      length: 250,
                                                                      finished: (d1, b1) => { });
                                                  });
                            // The command emits and completes right after starting the animation;
                            // it does not wait for the animation to finish.
                            o.OnNext(direction);
                            o.OnCompleted();
                        })
                   .SubscribeOn(RxApp.MainThreadScheduler)
              , outputScheduler: RxApp.MainThreadScheduler
            );

            // One recognizer is shared by every pan zone, so drags from any zone feed the same
            // pipelines.
            _pan = new PanGestureRecognizer() { TouchPoints = 1 };

            // Zones are added here only if SetPanZones has not filled the layer already.
            if (PanLayer.Children.IsNullOrEmpty() && PanZones.NotNullAndAny())
                AddPanZones();

            foreach (var v in PanLayer.Children)
                v.GestureRecognizers.Add(_pan);

            _pan.Events()
                .PanUpdated
                .Do(a =>
                    {
                        // Started, Completed and Canceled events reset the accumulated drag; on
                        // Started the current translation becomes the baseline.
                        if (a.StatusType != GestureStatus.Running)
                            _currentPanY = 0;

                        if (a.StatusType != GestureStatus.Started)
                            return;

                        _panStartedAt = CurrentTranslationY;
                        _panGestureId = a.GestureId;
                        _panGestureIsRunning = true;
                    }
                   )
                .Scan(Tuple.Create(0, 0),
                      (delta, current) => current.StatusType is not GestureStatus.Completed and not GestureStatus.Canceled
                                              ? Tuple.Create((int)current.TotalY, delta.Item1)
                                              : Tuple.Create((int)current.TotalY, (int)current.TotalY)
                     )
                .Select(d =>
                        {
                            // The Scan pairs each TotalY with the previous one, and on Completed
                            // or Canceled with itself, so the end of a gesture adds 0. Example:
                            // TotalY 10 then 30 gives deltas 10 and 20, halved by integer division
                            // to 5 and 10, so the accumulator reaches 15.
                            int deltaThrottled = _currentPanY + (d.Item1 - d.Item2) / 2;
                            _currentPanY = deltaThrottled;

                            return deltaThrottled;
                        })
                .Where(p => p != 0)
                .Select(p =>
                        {
                            // While a command animation runs, drags are ignored instead of
                            // fighting it.
                            if (this.AnimationIsRunning(animationToken))
                                return PanIntention.None;
                            
                            double newValue = _panStartedAt + p;
                            bool translationEdgeReached = false;

                            // Past the largest anchor the move is damped by SinOut of the
                            // overshoot as a share of the space below max. Example: start 600, max
                            // 600, HeightTopSafe 800, p 100: share 0.5, SinOut gives about 0.707,
                            // so the layout moves to about 670.7.
                            if (newValue > _maxAnchor)
                            {
                                newValue = _panStartedAt + p *
                                               Math.Max(0,
                                                        Math.Min(1,
                                                                 Easing
                                                                    .SinOut.Ease(Math.Abs((newValue - _maxAnchor) /
                                                                                          (LayoutEx
                                                                                              .HeightTopSafe -
                                                                                           _maxAnchor)))
                                                                )
                                                       );
                                // The result is capped at HeightTopSafe so the layout cannot be
                                // dragged below that height.
                                if(newValue > LayoutEx.HeightTopSafe)
                                    newValue = LayoutEx.HeightTopSafe;
                                
                                translationEdgeReached = true;
                            }
                            if (newValue < _minAnchor)
                            {
                                // Below the smallest anchor the same damping uses the overshoot as
                                // a share of _minAnchor, and the result never goes under 0. If
                                // _minAnchor is 0, this share is not a finite number and the result is 0.
                                newValue = _panStartedAt + p *
                                               Math.Max(0,
                                                        Math.Min(1,
                                                                 Easing.SinOut
                                                                   .Ease(Math.Abs(
                                                                                (_minAnchor - newValue) / _minAnchor)
                                                                      )
                                                                )
                                                       );
                                if (newValue < 0 || double.IsNaN(newValue))
                                    newValue = 0;
                                
                                translationEdgeReached = true;
                            }

                            // The layout follows the finger directly; only crossing a threshold
                            // triggers an animated step.
                            FrontLayout.TranslationY = newValue;

                            if (!translationEdgeReached)
                            {
                                // Example: start 300, newValue 340: the difference of 40 exceeds
                                // 32, so the baseline becomes 340 and a Down step is issued.
                                if (newValue - _panStartedAt > _translationBottomThreshold)
                                {
                                    _panStartedAt = newValue;
                                    _currentPanY = 0;

                                    return PanIntention.Down;
                                }

                                if (_panStartedAt - newValue > _translationTopThreshold)
                                {
                                    _panStartedAt = newValue;
                                    _currentPanY = 0;

                                    return PanIntention.Up;
                                }
                            }

                            return PanIntention.None;
                        })
                .Where(d => d != PanIntention.None)
                .InvokeCommand(this, x => x.TranslationCommand);

            // Releases are throttled by 50 ms, so a burst of Completed or Canceled events produces
            // a single snap on the main thread.
            _pan.Events()
                .PanUpdated
                .Where(a => a.StatusType == GestureStatus.Completed || a.StatusType == GestureStatus.Canceled)
                .Throttle(TimeSpan.FromMilliseconds(50))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async a =>
                           {
                               // Clearing the gesture id and running flag lets later command
                               // animations reposition the pan strip again.
                               _panStartedAt = 0;
                               _panGestureId = -1;
                               _panGestureIsRunning = false;

                               if (this.AnimationIsRunning(animationToken))
                                   return;

                               // Picks the anchor closest to the current position. Example:
                               // anchors 0, 300, 600 at 420: 300 is 120 away and 600 is 180 away,
                               // so it snaps to 300.
                               var translation = PanAnchors
                                                .OrderBy(pa => Math.Abs(CurrentTranslationY - pa))
                                                .First();

                               // Snaps with TranslateTo, not TranslationCommand, so compensation
                               // and background input are left as they are.
                               await FrontLayout.TranslateTo(0, translation, 300, Easing.SpringOut);

                               UpdatePanControlTranslationWithCorrection();
                           }
                          );

            // Turns scrolling inside the front layout into an Up step: it pairs each value with
            // the previous one and keeps only increases above SwipeOnScrollThreshold. Example: 100
            // then 180 gives 80. This happens only while no step animation runs and
            // SwipeUpCanExecute is true, throttled to one step per 50 ms.
            FrontLayout.ScrollCnx
                .Scan(Tuple.Create(0, 0), (deltaThrottledAcc, current) => Tuple.Create(current, deltaThrottledAcc.Item1))
                .Select(deltaThrottled => deltaThrottled.Item1 > deltaThrottled.Item2
                                              ? deltaThrottled.Item1 - deltaThrottled.Item2
                                              : 0)
                .Where(d => !this.AnimationIsRunning(animationToken) && FrontLayout.SwipeUpCanExecute && d > LayoutEx.SwipeOnScrollThreshold)
                .Throttle(TimeSpan.FromMilliseconds(50), RxApp.TaskpoolScheduler)
                .Select(d => d > 0 ? PanIntention.Up : PanIntention.Down)
                .InvokeCommand(this, x => x.TranslationCommand);
                

            // Tapping the background, which accepts input only at the minimum anchor, steps the
            // layout down.
            var backgroundTapGestureRecognizer = new TapGestureRecognizer
                                                 { Command = TranslationCommand
                                                 , CommandParameter = PanIntention.Down
                                                 };
            backgroundLayer.GestureRecognizers.Add(backgroundTapGestureRecognizer);
        }

        /// <summary>
        /// Applies the value to the front layout and then gives subclasses the same translation
        /// through SetCompensation.
        /// </summary>
        void SetTranslationCompensation(double translation, double baseHeight = 0)
        {
            FrontLayout.SetTranslationCompensation(translation, baseHeight);
            SetCompensation(translation);
        }

        /// <summary>
        /// Hook for subclasses; called on every compensation change, including each tick of the
        /// compensator animation.
        /// </summary>
        public virtual void SetCompensation(double translation)
        {
            
        }

        /// <summary>
        /// Centres the 72-unit pan strip on the front layout's top edge, moved up by the correction
        /// below, and clamps it so the centre stays between the min and max anchors.
        /// </summary>
        void UpdatePanControlTranslationWithCorrection(double frontLayoutTranslation = 0)
        {
            var panControlHeightHalf = 0.5 * _panControlHeight;
            
            var min = _minAnchor - panControlHeightHalf;
            var max = _maxAnchor - panControlHeightHalf;

            // Если элемент, который поднимается, находится выше 65% экрана, то надо сдвинуть _pan на 8 вверх.
            // это делается для того, чтобы захватывание начиналось чуть выше, чем границаупления
            var correction = CurrentTranslationY > LayoutEx.HeightTopAndBottomSafe * 0.65 ? 8 : 0;

            // Example: min 0, max 600, layout at 300, correction 0: 300 - 36 = 264, inside the
            // range -36 to 564, so the strip moves to 264.
            var panRelativeControlZoneWidthTranslation = 
                Math.Max(min,  Math.Min(max, CurrentTranslationY - panControlHeightHalf - correction));

            PanLayer.TranslationY = panRelativeControlZoneWidthTranslation;
        }
    }
}
