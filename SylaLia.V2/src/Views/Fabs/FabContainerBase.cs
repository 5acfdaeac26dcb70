/*
 * Runs a floating action button container that shows and hides itself with animations and decides
 * when to do so from its child items. Changes to Items are throttled and moved to the main thread,
 * where they rebuild the layout and the activation subscriptions. The activation type picks
 * whether the items' enabled state, the ManualActivation flag, or both drive Activate and
 * Deactivate. Both share one named animation, so a new run aborts the one in flight. Their
 * completion handlers set Active and IsEnabled only when a run finishes without being cancelled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Views.Animations;
using DynamicData.Binding;
using ReactiveMarbles.ObservableEvents;
using ReactiveUI;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Fabs
{
    public abstract class FabContainerBase : Fab
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(
            nameof(Color),
            typeof(Color),
            typeof(FabContainerBase),
            Color.Default);

        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(
            nameof(TintColor),
            typeof(Color),
            typeof(FabContainerBase),
            Color.Default);

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(
            nameof(Position),
            typeof(FabPosition),
            typeof(FabContainerBase),
            propertyChanged: OnPositionPropertyChanged);

        /// <summary>
        /// Bound one time; the value is the length of both the activate and the deactivate
        /// animation commits.
        /// </summary>
        public static readonly BindableProperty AnimationDurationProperty = BindableProperty.Create(
            nameof(AnimationDuration),
            typeof(uint),
            typeof(FabContainerBase),
            DefaultAnimationDuration,
            BindingMode.OneTime);

        public static readonly BindableProperty ActivationTypeProperty = BindableProperty.Create(
            nameof(ActivationType),
            typeof(FabActivationType),
            typeof(FabContainerBase),
            defaultBindingMode: BindingMode.OneTime);

        /// <summary>
        /// Setting this runs OnManualActivationPropertyChanged at once and also raises
        /// PropertyChanged, which feeds ManualActivationCnx, so in Combined mode both paths react
        /// to one change.
        /// </summary>
        public static readonly BindableProperty ManualActivationProperty = BindableProperty.Create(
            nameof(ManualActivation),
            typeof(bool),
            typeof(FabContainerBase),
            propertyChanged: OnManualActivationPropertyChanged);

        private readonly ObservableCollection<FabItemBase> items;

        /// <summary>
        /// Holds the pipeline made by the last SetupActivation; it is disposed before a new one is
        /// made. In Manual mode no new subscription replaces it.
        /// </summary>
        private IDisposable activationSubscriptions;

        protected FabContainerBase()
        {
            // Puts the container into its hidden starting state before any item exists; Deactivate
            // calls the same method after hiding.
            SetupReadyForShow();

            var observableCollection = new ObservableCollection<FabItemBase>();

            // The 100 ms throttle merges bursts. For example, three adds 10 ms apart cause one
            // layout and activation rebuild 100 ms after the last add.
            observableCollection
                .ObserveCollectionChanges()
                .Throttle(TimeSpan.FromMilliseconds(100))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(_ =>
                {
                    SetupLayout();
                    // Rebuilding activation here re-subscribes to the IsEnabled values of the
                    // current item set, so items added later are observed too.
                    SetupActivation();
                });

            items = observableCollection;
        }

        public ObservableCollection<FabItemBase> Items => items;

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        public FabPosition Position
        {
            get => (FabPosition)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }


        public uint AnimationDuration
        {
            get => (uint)GetValue(AnimationDurationProperty);
            set => SetValue(AnimationDurationProperty, value);
        }

        public FabActivationType ActivationType
        {
            get => (FabActivationType)GetValue(ActivationTypeProperty);
            set => SetValue(ActivationTypeProperty, value);
        }

        public bool ManualActivation
        {
            get => (bool)GetValue(ManualActivationProperty);
            set => SetValue(ManualActivationProperty, value);
        }

        public IList<AnimationDefinition> ActivateAnimation { get; protected set; } = new List<AnimationDefinition>();

        public IList<AnimationDefinition> DeactivateAnimation { get; protected set; } = new List<AnimationDefinition>();

        public abstract IList<AnimationDefinition> DefaultActivateAnimation { get; }

        public abstract IList<AnimationDefinition> DefaultDeactivateAnimation { get; }

        protected abstract void SetupReadyForShow();

        protected abstract void SetupLayout();

        private static void OnPositionPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // A value of any other type, or a bindable of another type, throws; otherwise the new
            // position only triggers a layout pass.
            if (!(bindable is FabContainerBase fab) || !(newvalue is FabPosition newPosition))
                throw new ArgumentException("FabContainerBase Position misconfiguration");

            fab.SetupLayout();
        }

        private static void OnManualActivationPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is FabContainerBase fab) || !(newvalue is bool manualActivation))
                throw new ArgumentException("FabContainerBase ManualActivation misconfiguration");

            // In Combined mode, turning this off keeps the button shown while an item can still run.
            if (manualActivation)
                fab.Activate();
            else if (fab.ActivationType == FabActivationType.Combined && fab.ItemsCanExecute)
                fab.Activate();
            else
                fab.Deactivate();
        }

        /// <summary>
        /// Built afresh on each access, with one IsEnabled observable per current item combined so
        /// that any change re-evaluates the whole set. The 250 ms throttle and DistinctUntilChanged
        /// swallow brief flickers. For example, true, then false, then true within 250 ms emits the
        /// final true, which equals the last value and is dropped.
        /// </summary>
        private IObservable<bool> ItemsCanExecuteCnx =>
            Items
                .Select(it => it.WhenAnyValue(x => x.IsEnabled))
                .CombineLatest()
                .Select(
                    x =>
                        // If ANY child is enabled, return an enabled Fab
                        x.Any(v => v))
                .Throttle(TimeSpan.FromMilliseconds(250))
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .LogInformation(x => $"{nameof(FabContainerBase)} command can execute changed to \"{x}\"");

        /// <summary>
        /// Emits only when ManualActivation changes after subscribing, not its current value, so
        /// the Combined pipeline waits for such a change before CombineLatest produces anything.
        /// </summary>
        private IObservable<bool> ManualActivationCnx =>
            this
                .Events()
                .PropertyChanged
                .Where(p => p.PropertyName == nameof(ManualActivation))
                .Select(_ => ManualActivation)
                .Throttle(TimeSpan.FromMilliseconds(250))
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler);

        private void SetupActivation()
        {
            // Disposing the old pipeline first keeps subscriptions built for a previous item set
            // from still calling Activate or Deactivate.
            activationSubscriptions?.Dispose();

            switch (ActivationType)
            {
                case FabActivationType.CommandCanExecute:
                    activationSubscriptions = ItemsCanExecuteCnx
                        .Subscribe(canExecute =>
                        {
                            if (canExecute)
                                Activate();
                            else
                                Deactivate();
                        });
                    break;
                case FabActivationType.Combined:
                    // Pairs the latest manual flag with the latest items-enabled flag; for example
                    // (false, true) activates and (false, false) deactivates.
                    activationSubscriptions = ManualActivationCnx
                        .CombineLatest(
                            ItemsCanExecuteCnx,
                            (b, b1) => (b, b1)).Subscribe(t =>
                        {
                            // If ANY trigger is enabled, return an enabled Fab
                            if (t.b || t.b1)
                                Activate();
                            else
                                Deactivate();
                        });
                    break;
                // No subscription: only ManualActivation changes and direct calls show or hide the
                // container.
                case FabActivationType.Manual:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Unlike ItemsCanExecuteCnx, which watches IsEnabled, this asks each item's command
        /// directly and passes Unit.Default when CommandParameter is null. A null list, null item
        /// or null command counts as false, so an empty or null list yields false.
        /// </summary>
        private bool ItemsCanExecute => Items?.Any(x => x?.Command?.CanExecute(x.CommandParameter ?? Unit.Default) ?? false) ?? false;

        public override void Activate()
        {
            // An already active container with no animation running is left alone, so repeated
            // triggers do not restart the animation.
            if (Active && !this.AnimationIsRunning(FabAnimationToken))
                return;

            // Each mode re-checks its current condition, so a trigger that arrives late cannot
            // show a container whose state no longer allows it.
            switch (ActivationType)
            {
                case FabActivationType.Manual:
                    if (!ManualActivation)
                        return;
                    break;
                case FabActivationType.CommandCanExecute:
                    if (!ItemsCanExecute)
                        return;
                    break;
                case FabActivationType.Combined:
                    if (!ManualActivation && !ItemsCanExecute)
                        return;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }


            PerformActivation();
        }

        private void PerformActivation()
        {
            // An aborted run reports itself as cancelled, so a deactivation cut short here will
            // not clear Active after this activation starts.
            if (this.AnimationIsRunning(FabAnimationToken))
                this.AbortAnimation(FabAnimationToken);

            var animation = new Animation();

            // When no custom animation is set, the defaults are stored into ActivateAnimation, so
            // later activations reuse that same list.
            if (ActivateAnimation.IsNullOrEmpty())
                ActivateAnimation = DefaultActivateAnimation;

            foreach (var ad in ActivateAnimation)
                animation.Add(ad.BeginAt, ad.EndAt, ad.GetAnimationFor(this));

            // Steps every 16 ms over AnimationDuration milliseconds; a duration of 250 gives about
            // 16 frames.
            animation.Commit(this, FabAnimationToken, 16, AnimationDuration, null,
                (d1, wasCancelled) =>
                {
                    // Only a completed run marks the container active and enabled; an interrupted
                    // one leaves both flags as they were.
                    if (!wasCancelled)
                        Active = IsEnabled = true;
                });
        }

        public override void Deactivate()
        {
            // Deactivate never checks ActivationType; the callers decide when to hide.
            if (!Active && !this.AnimationIsRunning(FabAnimationToken))
                return;

            // Stopping a running activation here means its completion sees cancellation and never
            // sets Active to true.
            if (this.AnimationIsRunning(FabAnimationToken))
                this.AbortAnimation(FabAnimationToken);

            var animation = new Animation();

            if (DeactivateAnimation.IsNullOrEmpty())
                DeactivateAnimation = DefaultDeactivateAnimation;

            foreach (var ad in DeactivateAnimation)
                animation.Add(ad.BeginAt, ad.EndAt, ad.GetAnimationFor(this));

            animation.Commit(this, FabAnimationToken, 16, AnimationDuration, null,
                (d1, wasCancelled) =>
                {
                    if (!wasCancelled)
                    {
                        // Resets to the hidden starting state before clearing the flags, so the
                        // next activation begins from the same state as the first.
                        SetupReadyForShow();
                        Active = IsEnabled = false;
                    }
                });
        }
    }
}
