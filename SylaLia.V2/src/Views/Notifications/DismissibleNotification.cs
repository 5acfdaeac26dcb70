/*
 * Wraps notification content and turns gestures into ReactiveUI command calls whose parameter is
 * the BindingContext cast to PushNotificationItemVm. Enabling EnableSwipeUp attaches a pan
 * recognizer: an upward drag moves and fades the view, and once the drag passes the threshold
 * DismissCommand runs a single time. Releasing short of that makes the view spring back. Setting
 * ClickCommand attaches a tap recognizer on Android or a TouchEff effect on Content elsewhere. The
 * fields _pan, _tap and _touchEff keep what was attached so that clearing a property can detach
 * it.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SylaLia.V2.ViewModels.Notifications;
using SylaLia.V2.Views.Layouts;
using SylaLia.V2.Views.Overlays;
using ReactiveMarbles.ObservableEvents;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;
using TouchEffect;
using View = Xamarin.Forms.View;

namespace SylaLia.V2.Views.Notifications
{
    public class DismissibleNotification : ContentView
    {
        public static readonly BindableProperty DismissCommandProperty =
            BindableProperty.Create(
                nameof(DismissCommand),
                typeof(ReactiveCommand<PushNotificationItemVm, Unit>),
                typeof(DismissibleNotification),
                defaultBindingMode: BindingMode.OneTime);

        /// <summary>
        /// Gets or sets the dismiss command.
        /// </summary>
        /// <value>The dismiss command.</value>
        public ReactiveCommand<PushNotificationItemVm, Unit> DismissCommand
        {
            get => (ReactiveCommand<PushNotificationItemVm, Unit>) GetValue(DismissCommandProperty);
            set => SetValue(DismissCommandProperty, value);
        }
        
        public static readonly BindableProperty ClickCommandProperty =
            BindableProperty.Create(
                nameof(ClickCommand),
                typeof(ReactiveCommand<PushNotificationItemVm, Unit>),
                typeof(DismissibleNotification),
                defaultBindingMode: BindingMode.OneTime,
                propertyChanged: OnClickCommandPropertyChanged);

        /// <summary>
        /// Gets or sets the click command.
        /// </summary>
        /// <value>The click command.</value>
        public ReactiveCommand<PushNotificationItemVm, Unit> ClickCommand
        {
            get => (ReactiveCommand<PushNotificationItemVm, Unit>) GetValue(ClickCommandProperty);
            set => SetValue(ClickCommandProperty, value);
        }

        /// <summary>
        /// Android gets a tap recognizer on this view; every other platform gets a touch effect on
        /// Content, which must already be set.
        /// </summary>
        static void OnClickCommandPropertyChanged(BindableObject bindable, object oldVal, object newVal)
        {
            var control = (DismissibleNotification) bindable;
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                control.SetClickGestureDroid(newVal);
            }
            else
            {
                control.SetClickGestureIos(newVal);
            }
        }

        public static readonly BindableProperty EnableSwipeUpProperty =
            BindableProperty.Create(
                nameof(EnableSwipeUp),
                typeof(bool),
                typeof(DismissibleNotification),
                default(bool),
                BindingMode.OneTime,
                propertyChanged: OnEnableSwipeUpPropertyChanged);

        public bool EnableSwipeUp
        {
            get => (bool) GetValue(EnableSwipeUpProperty);
            set => SetValue(EnableSwipeUpProperty, value);
        }
        
        static void OnEnableSwipeUpPropertyChanged(BindableObject bindable, object oldVal, object newVal) =>
            ((DismissibleNotification) bindable).SetPanGesture((bool) newVal);

        /// <summary>
        /// Attached recognizers and effect, kept so the matching property change can remove them
        /// again.
        /// </summary>
        PanGestureRecognizer _pan;
        TapGestureRecognizer _tap;
        TouchEff _touchEff;
        private volatile int _currentPanY;
        /// <summary>
        /// TranslationY at the moment a pan starts; drag offsets are added to it, so a drag begun
        /// during the snap-back continues from the current position.
        /// </summary>
        private double _panStartedAt;
        private int _panGestureId;
        
        /// <summary>
        /// Upward distance in units that counts as a dismiss; opacity reaches 0 at this distance.
        /// </summary>
        readonly double _dismissTranslationThreshold = 24;
        /// <summary>
        /// Subscription that runs the snap-back animation on release; disposed when a dismiss fires
        /// so the view stays hidden.
        /// </summary>
        private IDisposable _cancelAnimationLifetime;
        private double _currentTranslationY => this.TranslationY;

        private void SetPanGesture(bool enable)
        {
            if (enable)
            {
                _pan = new PanGestureRecognizer {TouchPoints = 1};
                GestureRecognizers.Add(_pan);

                _pan.Events().PanUpdated
                    .Do(a =>
                    {
                        // Any status other than Running (Started, Completed, Canceled) restarts
                        // the accumulated offset at zero.
                        if (a.StatusType != GestureStatus.Running)
                        {
                            _currentPanY = 0;
                        }

                        if (a.StatusType == GestureStatus.Started)
                        {
                            _panStartedAt = _currentTranslationY;
                            _panGestureId = a.GestureId;
                        }
                    })
                    .Scan(Tuple.Create(0, 0), (delta, current) =>
                        current.StatusType != GestureStatus.Completed       &&
                        current.StatusType != GestureStatus.Canceled
                        ? Tuple.Create((int)current.TotalY, delta.Item1)
                        : Tuple.Create((int)current.TotalY, (int)current.TotalY))
                    .Select(d => _currentPanY += (d.Item1 - d.Item2) / 2)
                    .Where(p => p != 0)
                    .Select(p =>
                    {
                        // The view may move up but never below its rest position, so positive
                        // results are clamped to 0.
                        var yDistance = _panStartedAt + p;

                        if (yDistance > 0)
                        {
                            yDistance = 0;
                        }

                        var translationDistance = _panStartedAt - (yDistance);
                        
                        this.TranslationY = yDistance;
                        // Opacity falls linearly, rounded to tenths: a 12-unit drag gives 1 - 0.5
                        // = 0.5, and 30 units gives -0.25, clamped to 0.
                        this.Opacity = Math.Max(0,
                            Math.Min(1, 1 - Math.Round(translationDistance / _dismissTranslationThreshold, 1)));


                        // Past the threshold the snap-back subscription is disposed and a haptic
                        // click plays before reporting the dismiss intention.
                        if (translationDistance > _dismissTranslationThreshold)
                        {
                            _cancelAnimationLifetime?.Dispose();
                            HapticFeedback.Perform(HapticFeedbackType.Click);
                            return PanIntention.Up;
                        }

                        return PanIntention.None;
                    })
                    .Where(d => d != PanIntention.None)
                    .Take(1)
                    .Select(_ => this.BindingContext as PushNotificationItemVm)
                    .InvokeCommand(this,x => x.DismissCommand);

                // The 50 ms throttle emits only after release events stop arriving for that long;
                // the animation runs on the main thread.
                _cancelAnimationLifetime = _pan.Events().PanUpdated
                    .Where(a => a.StatusType == GestureStatus.Completed || (a.StatusType == GestureStatus.Canceled))
                    .Throttle(TimeSpan.FromMilliseconds(50))
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(async a =>
                    {
                        // Resets the start offset, then fades back to full opacity and slides back
                        // to rest, both over 150 ms at once.
                        _panStartedAt = 0;
                        _panGestureId = -1;
                        await Task.WhenAll(this.FadeTo(1, 150, Easing.SpringOut),
                                this.TranslateTo(0, 0, 150, Easing.SpringOut));
                    });
            }
            else
            {
                // Only detaches when the recognizer is still attached; the snap-back subscription
                // is disposed before the recognizer is removed.
                if (_pan != null)
                {
                    if (GestureRecognizers?.Contains(_pan) == true)
                    {
                        _cancelAnimationLifetime?.Dispose();
                        _cancelAnimationLifetime = null;
                        GestureRecognizers.Remove(_pan);
                        _pan = null;
                    }
                }
            }
        }

        private void SetClickGestureDroid(object newVal)
        {
            // Any value that is not this command type, including null, takes the removal branch.
            if (newVal is ReactiveCommand<PushNotificationItemVm,Unit> cm)
            {
                _tap = new TapGestureRecognizer {NumberOfTapsRequired = 1};
                GestureRecognizers.Add(_tap);
                
                // Only the first tap is forwarded, because of Take(1).
                _tap.Events().Tapped
                    .Take(1)
                    .Select(_ => this.BindingContext as PushNotificationItemVm)
                    .InvokeCommand(this,x => x.ClickCommand);

                // Each time the command starts executing, the view plays a haptic click and dims
                // to 0.4 and back over 300 ms in total.
                cm.IsExecuting
                    .Where(b => b)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(async _ =>
                    {
                        HapticFeedback.Perform(HapticFeedbackType.Click);
                        await this.FadeTo(0.4, 150, Easing.SpringOut);
                        await this.FadeTo(1, 150, Easing.SpringOut);
                    });
            }
            else
            {
                if (_tap != null)
                {
                    if (GestureRecognizers?.Contains(_tap) == true)
                    {
                        GestureRecognizers.Remove(_tap);
                        _tap = null;
                    }
                }
            }
        }

        private void SetClickGestureIos(object newVal)
        {
            View c = Content;

            // With no Content, a command value falls through to the removal branch, so no effect
            // is added.
            switch (newVal)
            {
                case ReactiveCommand<PushNotificationItemVm, Unit> _ when c != null:
                {
                    _touchEff = new TouchEff();
                    c.Effects.Add(_touchEff);
                    // The command and its parameter are bound to this view's ClickCommand and
                    // BindingContext, so later changes to either are picked up.
                    c.SetBinding(TouchEff.CommandProperty,
                        new Binding(nameof(ClickCommand), BindingMode.OneWay, source: this));
                    c.SetBinding(TouchEff.CommandParameterProperty,
                        new Binding ("BindingContext", BindingMode.OneWay, source: this));
                    // Pressed state: 500 ms, full opacity, scaled up to 1.05; resting state: 250
                    // ms, opacity 0.9, normal scale.
                    TouchEff.SetPressedAnimationDuration(c, 500);
                    TouchEff.SetPressedOpacity(c, 1);
                    TouchEff.SetPressedScale(c, 1.05);
                    TouchEff.SetRegularAnimationDuration(c, 250);
                    TouchEff.SetRegularOpacity(c, 0.9);
                    TouchEff.SetRegularScale(c, 1);
                    break;
                }
                default:
                {
                    // Removes the effect and the command binding only if this effect is still on
                    // the current Content.
                    if (_touchEff != null && c?.Effects?.Contains(_touchEff) == true)
                    {
                        c.Effects.Remove(_touchEff);
                        _touchEff = null;
                        c.RemoveBinding(TouchEff.CommandProperty);
                    }

                    break;
                }
            }
        }
    }
}
