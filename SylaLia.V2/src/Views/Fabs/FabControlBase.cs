using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Views.Animations;
using ReactiveMarbles.ObservableEvents;
using ReactiveUI;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Fabs {
    /// <summary>
    /// Base FAB control class
    /// </summary>
    public abstract class FabControlBase : Fab {

        #region prop

        /// <summary>
        /// Gets default activate animation definitions.
        /// </summary>
        /// <value>
        /// The default activate animation.
        /// </value>
        public abstract IList<AnimationDefinition> DefaultActivateAnimation { get; }

        /// <summary>
        /// Gets default deactivate animation.
        /// </summary>
        /// <value>
        /// The default deactivate animation.
        /// </value>
        public abstract IList<AnimationDefinition> DefaultDeactivateAnimation { get; }

        /// <summary>
        /// Gets or sets the command invoked when the button is tapped.
        /// </summary>
        /// <value>
        /// The command.
        /// </value>
        /// <example>
        /// <code>
        /// XAML
        /// <local:FabViewControl FabView="{Binding FabView}" Command="{Binding CmdCountClick}" ... />
        /// 
        /// Code
        /// public ICommand CmdCountClick { get; } = ReactiveCommand.CreateFromObservable(() => true);
        /// </code>
        /// </example>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand),
                typeof(FabControlBase), null, BindingMode.OneTime,
                propertyChanged: OnCommandPropertyChanged);
        public ICommand        Command {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the parameter passed to the <see cref="Command"/> property.
        /// </summary>
        /// <value>
        /// The command parameter.
        /// </value>
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object),
                typeof(FabControlBase), null, BindingMode.OneTime);

        public object CommandParameter {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }
        
        /// <summary>
        /// Gets or sets the type of the activation.
        /// </summary>
        /// <value>
        /// The type of the activation.
        /// </value>
        public static readonly BindableProperty ActivationTypeProperty =
            BindableProperty.Create(nameof(ActivationType), typeof(FabActivationType), typeof(FabControlBase),
                null, BindingMode.OneTime);

        public FabActivationType ActivationType {
            get => (FabActivationType) GetValue(ActivationTypeProperty);
            set => SetValue(ActivationTypeProperty, value);
        }

        /// <summary>
        /// Gets or sets the animation duration (in milliseconds).
        /// </summary>
        /// <value>
        /// The animation duration.
        /// </value>
        public static readonly BindableProperty AnimationDurationProperty =
            BindableProperty.Create(nameof(AnimationDuration), typeof(uint), typeof(FabControlBase),
                DefaultAnimationDuration, BindingMode.OneTime,
                propertyChanged: (bindable, value, newValue) => {
                    var control = (FabControlBase) bindable;
                    control.AnimationDuration = uint.Parse(newValue.ToString());
                });

        public uint     AnimationDuration {
            get => (uint) GetValue(AnimationDurationProperty);
            set => SetValue(AnimationDurationProperty, value);
        }

        /// <summary>
        /// Gets or sets the value indicating whether the FAB is activated or not. Can also be just set by Boolean.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [manual activation]; otherwise, <c>false</c>.
        /// </value>
        public static readonly BindableProperty ManualActivationProperty =
            BindableProperty.Create(nameof(ManualActivation), typeof(bool), typeof(FabControlBase),
                propertyChanged: OnManualActivationPropertyChanged, defaultBindingMode: BindingMode.OneWay);

        public bool     ManualActivation {
            get => (bool) GetValue(ManualActivationProperty);
            set => SetValue(ManualActivationProperty, value);
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(FabPosition), typeof(FabControlBase),
                propertyChanged: OnPositionPropertyChanged, defaultBindingMode: BindingMode.OneWay);

        public FabPosition Position {
            get => (FabPosition) GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>
        /// The color.
        /// </value>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(FabControlBase),
                Color.Default, defaultBindingMode: BindingMode.OneWay);

        public Color Color {
            get => (Color) GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the color of the tint.
        /// </summary>
        /// <value>
        /// The color of the tint.
        /// </value>
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(FabControlBase),
                Color.Default, defaultBindingMode: BindingMode.OneWay);

        public Color TintColor {
            get => (Color) GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the activation animation.
        /// </summary>
        /// <value>
        /// The activate animation definition.
        /// </value>
        public IList<AnimationDefinition> ActivateAnimation { get; protected set; } = new List<AnimationDefinition>();

        /// <summary>
        /// Gets or sets the deactivation animation.
        /// </summary>
        /// <value>
        /// The deactivate animation definition.
        /// </value>
        public IList<AnimationDefinition> DeactivateAnimation { get; protected set; } = new List<AnimationDefinition>();

        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="FabControlBase"/> class.
        /// </summary>
        public FabControlBase() {
            SetupReadyForShow();
            SetPosition();
        }

        #endregion

        #region methods

        /// <summary>
        /// Activates this instance.
        /// </summary>
        public override void Activate() {
            logger.Debug($"{nameof(Activate)} - request, current Active - {Active}");
            
            if (Active) {
                logger.Debug($"{nameof(Activate)} - is already active, current Active - {Active}");
                return;
            }

            switch (ActivationType) {
                // A command reporting false blocks activation; with no command the
                // null-conditional yields null, not false, so the FAB still activates.
                case FabActivationType.CommandCanExecute when Command?.CanExecute(CommandParameter ?? Unit.Default) == false:
                // In Combined mode a true ManualActivation overrides the command; the command is
                // also queried with Unit.Default here, not with CommandParameter.
                case FabActivationType.Combined when !ManualActivation && Command?.CanExecute(Unit.Default) == false:
                // Manual mode activates only while ManualActivation is true.
                case FabActivationType.Manual when !ManualActivation:
                    return;
                // These labels are reached only when the guarded cases above did not match, so
                // activation proceeds.
                case FabActivationType.Manual:
                case FabActivationType.CommandCanExecute:
                case FabActivationType.Combined:
                    break;
                // Any value outside the three known activation types is rejected.
                default: throw new ArgumentOutOfRangeException();
            }

            PerformActivation();

            logger.Debug($"{nameof(Activate)} - finish, current Active - {Active}");
        }

        private void PerformActivation() {
            // A running hide animation is aborted first so the show animation starts from the
            // current state instead of racing it under the same token.
            if (this.AnimationIsRunning(FabAnimationToken)) {
                this.AbortAnimation(FabAnimationToken);
            }

            // Active is set before the animation runs, so a second Activate during the animation
            // returns early.
            Active = true;
            OnActivatedStateChanged();

            var animation = new Animation();

            // An empty or null list falls back to the defaults; the defaults are then stored, so
            // later calls reuse that snapshot rather than re-reading the default getter.
            if (ActivateAnimation.IsNullOrEmpty()) {
                ActivateAnimation = DefaultActivateAnimation;
            }

            foreach (var animationDefinition in ActivateAnimation) {
                animation.Add(animationDefinition.BeginAt, animationDefinition.EndAt, animationDefinition.GetAnimationFor(this));
            }
            
            // Frame interval is 16 ms and total length is AnimationDuration; BeginAt and EndAt of
            // each definition are fractions of that length.
            animation.Commit(this, FabAnimationToken, 16, AnimationDuration);
        }

        /// <summary>
        /// Deactivates this instance.
        /// </summary>
        public override void Deactivate() {
            logger.Information($"{nameof(Deactivate)} - request, current Active - {Active}");
            
            if (!Active) {
                logger.Information($"{nameof(Deactivate)} - is already deactivated, current Active - {Active}");
                return;
            }

            // Active is cleared before the animation so a repeated Deactivate returns early while
            // the hide animation runs.
            Active = false;
            OnActivatedStateChanged();

            if (this.AnimationIsRunning(FabAnimationToken)) {
                this.AbortAnimation(FabAnimationToken);
            }

            var animation = new Animation();

            if (DeactivateAnimation.IsNullOrEmpty()) {
                DeactivateAnimation = DefaultDeactivateAnimation;
            }

            foreach (var animationDefinition in DeactivateAnimation) {
                animation.Add(animationDefinition.BeginAt, animationDefinition.EndAt, animationDefinition.GetAnimationFor(this));
            }

            // The reset runs only when the hide animation completes; if an Activate aborts it, the
            // control keeps its current state so the show animation continues from there.
            animation.Commit(this, FabAnimationToken, 16, AnimationDuration, finished: (d1, wasCancelled) => {
                if (wasCancelled == false) {
                    // Make it ready for new entry
                    SetupReadyForShow();    
                }
            });
            
            logger.Information($"{nameof(Deactivate)} - finish, current Active - {Active}");
        }

        #endregion

        #region static

        private static void OnPositionPropertyChanged(BindableObject bindable, object oldvalue, object newvalue) {
            // A value of the wrong type fails loudly instead of leaving the control in an
            // unpositioned state.
            if (!(bindable is FabControlBase control) || !(newvalue is FabPosition)) {
                throw new ArgumentException($"{nameof(FabControlBase)} {nameof(Position)} misconfiguration");
            }
            control.SetPosition();
        }

        private static void OnManualActivationPropertyChanged(BindableObject bindable, object oldvalue, object newvalue) {
            // A false value also triggers Deactivate, so binding ManualActivation works regardless
            // of ActivationType.
            if (!(bindable is FabControlBase control) || !(newvalue is bool activated)) {
                throw new ArgumentException($"{nameof(FabControlBase)} {nameof(ManualActivation)} misconfiguration");
            }

            // This reacts immediately; in Combined mode the throttled stream in SetCommand also
            // reacts to the same change.
            if (activated) {
                control.Activate();
            }
            else {
                control.Deactivate();   
            }
        }

        private static void OnCommandPropertyChanged(BindableObject bindable, object value, object newValue) {

            var control = bindable as FabControlBase;

            // Clearing the command is ignored; subscriptions made for the previous command are not
            // removed.
            if (newValue == null) {
                return;
            }

            // Each non-null command adds new subscriptions; Command is OneTime-bound, so normally
            // this runs once.
            if (!(bindable is FabControlBase) || !(newValue is ICommand command)) {
                throw new ArgumentException($"{nameof(FabControlBase)} {nameof(Command)} misconfiguration");
            }

            control.SetCommand(command);
        }

        private void SetCommand(ICommand command) {
            WireupCommand();
            
            // CanExecute is read from the command passed in. A 250 ms throttle collapses bursts, and
            // duplicates are dropped before the result is handled on the UI thread.
            var canExecute = command.Events().CanExecuteChanged
                .Select(_ => command.CanExecute(CommandParameter ?? Unit.Default))
                .Throttle(TimeSpan.FromMilliseconds(250))
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .LogInformation(x => $"{nameof(FabControlBase)} command can execute changed to \"{x}\"");


            // The manual flag is throttled and deduplicated the same way so the two inputs pair up
            // consistently in CombineLatest.
            var mActivation = this.Events().PropertyChanged.Where(p => p.PropertyName == nameof(ManualActivation))
                .Select(_ => ManualActivation)
                .Throttle(TimeSpan.FromMilliseconds(250))
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler);
            
            // ActivationType is read once, here; changing it after the command is set does not
            // rewire the subscriptions.
            switch (ActivationType) {
                case FabActivationType.CommandCanExecute:
                    canExecute.Subscribe(canExecute => {
                        if (canExecute) {
                            Activate();
                        }
                        else {
                            Deactivate();   
                        }
                    });
                    break;
                case FabActivationType.Combined:
                    // CombineLatest emits only after both streams have produced a value, so
                    // nothing happens until ManualActivation changes and CanExecuteChanged fires
                    // at least once each. After that, either input being true shows the FAB.
                    mActivation.CombineLatest(canExecute, (b, b1) => (b, b1))
                        .Subscribe(t => {
                            if (t.b || t.b1) {
                                Activate();
                            }
                            else {
                                Deactivate();
                            }
                        });
                    break;
                case FabActivationType.Manual:
                    // Manual mode relies only on the ManualActivation property-changed callback.
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        /// <summary>
        /// Rests just below the screen at the chosen edge; activation slides it up into view.
        /// </summary>
        protected virtual void SetPosition() {
            AbsoluteLayout.SetLayoutFlags(this, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(this, new Rectangle(Position == FabPosition.Left ? 0 : 1, LayoutEx.Height,
                AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
        }
        protected abstract void       WireupCommand();
        protected abstract void       SetupReadyForShow();
    }
}
