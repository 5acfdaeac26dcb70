/*
 * A floating action button base that shows itself with an activation animation and hides itself
 * with a deactivation animation. Whether it shows depends on ActivationType: the ManualActivation
 * flag, the bound command's CanExecute, or both. Setting ManualActivation calls Activate or
 * Deactivate at once through its change handler. Setting Command starts Rx subscriptions that
 * react to CanExecute and ManualActivation changes. Both animations run under one token, so each
 * start aborts whichever is still running. Subclasses supply the default animation lists, the
 * resting state restored after hiding, and a hook that runs before the command subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Views.Animations;
using ReactiveUI;
using ReactiveMarbles.ObservableEvents;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Fabs {
	public abstract class FabItemBase : ContentView
	{
		/// <summary>
		/// Read once, when AnimationDurationProperty is created during static initialisation, so
		/// changing it later does not change that property's default.
		/// </summary>
		public static uint DefaultAnimationDuration = 1000;

		public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(FabItemBase), null, BindingMode.OneTime, propertyChanged: OnCommandPropertyChanged);

		public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(FabItemBase), null, BindingMode.OneTime);

		public static readonly BindableProperty ActivationTypeProperty = BindableProperty.Create(nameof(ActivationType), typeof(FabActivationType), typeof(FabItemBase), null, BindingMode.OneTime);

		public static readonly BindableProperty AnimationDurationProperty = BindableProperty.Create(nameof(AnimationDuration), typeof(uint), typeof(FabItemBase), DefaultAnimationDuration, BindingMode.OneTime);

		public static readonly BindableProperty ManualActivationProperty = BindableProperty.Create(nameof(ManualActivation), typeof(bool), typeof(FabItemBase), null, BindingMode.OneWay, propertyChanged: OnManualActivationPropertyChanged);

		public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(FabItemBase), Color.Default, BindingMode.OneWay);

		public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(FabItemBase), Color.Default, BindingMode.OneWay);


		public ICommand Command
		{
			get => (ICommand) GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		public object CommandParameter
		{
			get => GetValue(CommandParameterProperty);
			set => SetValue(CommandParameterProperty, value);
		}

		public FabActivationType ActivationType
		{
			get => (FabActivationType) GetValue(ActivationTypeProperty);
			set => SetValue(ActivationTypeProperty, value);
		}

		public uint AnimationDuration
		{
			get => (uint) GetValue(AnimationDurationProperty);
			set => SetValue(AnimationDurationProperty, value);
		}

		public bool ManualActivation
		{
			get => (bool) GetValue(ManualActivationProperty);
			set => SetValue(ManualActivationProperty, value);
		}

		public Color Color
		{
			get => (Color) GetValue(ColorProperty);
			set => SetValue(ColorProperty, value);
		}

		public Color TintColor
		{
			get => (Color) GetValue(TintColorProperty);
			set => SetValue(TintColorProperty, value);
		}

		/// <summary>
		/// Both activation and deactivation commit under this one name, which lets either of them
		/// find and abort the other.
		/// </summary>
		protected readonly string fabAnimationToken = "FabItemBaseAnimation";

		/// <summary>
		/// When empty, the first activation replaces this with DefaultActivateAnimation, and later
		/// activations reuse that list.
		/// </summary>
		public IList<AnimationDefinition> ActivateAnimation { get; protected set; } = new List<AnimationDefinition>();

		public IList<AnimationDefinition> DeactivateAnimation { get; protected set; } = new List<AnimationDefinition>();

		public abstract IList<AnimationDefinition> DefaultActivateAnimation { get; }

		public abstract IList<AnimationDefinition> DefaultDeactivateAnimation { get; }

		protected abstract void WireupCommand();

		protected abstract void SetupReadyForShow();

		public FabItemBase()
		{
			// Puts the item in its hidden resting state before any activation runs.
			SetupReadyForShow();
		}

		public virtual void Activate()
		{
			switch (ActivationType) {
				case FabActivationType.Manual:
					if (!ManualActivation) return;

					break;
				case FabActivationType.CommandCanExecute:
					// A null Command makes this comparison false, so the item activates.
					if (Command?.CanExecute(CommandParameter ??
						Unit.Default) == false)
						return;
					
					
					break;
				case FabActivationType.Combined:
					// The item returns early only when the flag is off and the command reports it
					// cannot run. For example, flag false with a null command gives null == false,
					// which is false, so the item activates.
					if (!ManualActivation && Command?.CanExecute(CommandParameter ?? Unit.Default) == false) return;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			PerformActivation();
		}

		
		private void PerformActivation()
		{
			// Aborting first restarts the animation from its definitions instead of letting a
			// half-finished deactivation run on.
			if(this.AnimationIsRunning(fabAnimationToken))
				this.AbortAnimation(fabAnimationToken);
			var anim = new Animation();
			if(ActivateAnimation.IsNullOrEmpty())
				ActivateAnimation = DefaultActivateAnimation;

			foreach (var animation in ActivateAnimation) {
				// BeginAt and EndAt place each child within the committed length, so different
				// effects can cover different parts of the duration.
				anim.Add(animation.BeginAt, animation.EndAt, animation.GetAnimationFor(this));
			}

			anim.Commit(this, fabAnimationToken, length: AnimationDuration, finished: (d1, wasCancelled) => {
				// The item is enabled only when the animation completes, not when it is aborted.
				if (!wasCancelled)
					IsEnabled = true;
			});
		}

		public virtual void Deactivate()
		{
			if(this.AnimationIsRunning(fabAnimationToken))
				this.AbortAnimation(fabAnimationToken);
			var anim = new Animation();
			if(DeactivateAnimation.IsNullOrEmpty())
				DeactivateAnimation = DefaultDeactivateAnimation;

			foreach (var animation in DeactivateAnimation) {
				anim.Add(animation.BeginAt, animation.EndAt, animation.GetAnimationFor(this));
			}
			
			anim.Commit(this, fabAnimationToken, length: AnimationDuration, finished: (d1, wasCancelled) => {
				if (!wasCancelled) {
					// Restoring the resting state after the fade lets the next activation start
					// from it. An aborted deactivation skips this step and leaves the item
					// enabled.
					SetupReadyForShow();
					IsEnabled = false;
				}
			});
		}

		private static void OnManualActivationPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			if(bindable is not FabItemBase fabItemBase || newvalue is not bool manualActivation)
				throw new ArgumentException("FabItemBase ManualActivation misconfiguration");

			// In Combined mode, turning the flag off keeps the item shown while the command is
			// null or can run. Otherwise it hides.
			if(manualActivation) fabItemBase.Activate();
			else if(fabItemBase.ActivationType == FabActivationType.Combined && fabItemBase.Command?.CanExecute(fabItemBase.CommandParameter ?? Unit.Default) != false) fabItemBase.Activate();
			else fabItemBase.Deactivate();
		}

		private static void OnCommandPropertyChanged(BindableObject bindable, object value, object newValue)
		{
			// Clearing the command adds no new subscriptions.
			if(newValue == null) return;
			if(bindable is not FabItemBase fabItemBase || newValue is not ICommand command)
				throw new ArgumentException("FabItemBase Command misconfiguration");

			fabItemBase.SetCommand(command);
		}


		private void SetCommand(ICommand command)
		{
			WireupCommand();
			
			//shared observables
			var canExecuteChanged = LoggerEx.LogInformation(command.Events().CanExecuteChanged
				.Select(_ => command.CanExecute(Unit.Default))
				.Throttle(TimeSpan.FromMilliseconds(250))
				.DistinctUntilChanged()
				.ObserveOn(RxApp.MainThreadScheduler), x => $"{nameof(FabItemBase)} command can execute changed to \"{x}\"");
			var manualActivationChanged = this.Events().PropertyChanged
				.Where(p => p.PropertyName == nameof(ManualActivation))
				.Select(_ => ManualActivation)
				.Throttle(TimeSpan.FromMilliseconds(250))
				.DistinctUntilChanged()
				.ObserveOn(RxApp.MainThreadScheduler);
			switch (ActivationType) {
				
				case FabActivationType.CommandCanExecute: //addOnItem is showing only if command can be executed 
					canExecuteChanged.Subscribe(canExecute => {
						if (canExecute)
							Activate();
						else
							Deactivate();
					});
					break;
				case FabActivationType.Combined: //fabContainer both check if commandCanExecute and property is set to true
					// CombineLatest emits nothing until both the flag and CanExecute have changed
					// at least once after this call. After that, either one being true shows the
					// item.
					manualActivationChanged.CombineLatest(canExecuteChanged, (b, b1) => (b, b1))
						.Subscribe(t => {
							if (t.Item1 || t.Item2)
								Activate();
							else
								Deactivate();
						});
					break;
				case FabActivationType.Manual:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}

}
