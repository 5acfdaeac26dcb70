using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Xamarin.Forms {
	/// <summary>
	/// The <see cref="Page" /> events.
	/// </summary>
	internal class RxPageEvents {
		/// <summary>
		/// Every observable below reads this page lazily at subscribe time, and no null check is
		/// made, so a null page fails only on the first subscription.
		/// </summary>
		private readonly Page _data;

		/// <summary>
		/// Inits a new instance of the <see cref="RxPageEvents" /> class.
		/// </summary>
		public RxPageEvents(Page data) {
			_data = data;
		}

		/// <summary>
		/// Gets the PropertyChanged observable.
		/// </summary>
		/// <value>
		/// The PropertyChanged observable.
		/// </value>
		public IObservable<PropertyChangedEventArgs> PropertyChanged => Observable.Create<PropertyChangedEventArgs>(obs => {
			// Each subscription creates its own handler, so two subscribers attach two separate
			// handlers and each receives every event once.
			PropertyChangedEventHandler propertyChanged = (sender, e) => obs.OnNext(e);

			// The handler is attached only when a subscriber arrives, because Observable.Create
			// runs this body per subscription, so nothing listens to the page before that.
			_data.PropertyChanged += propertyChanged;

			// Disposing detaches exactly this subscription's handler and leaves other subscribers
			// attached. Until disposal the page holds a reference to the observer.
			return Disposable.Create(() => _data.PropertyChanged -= propertyChanged);
		});

		/// <summary>
		/// Gets the PropertyChanging observable.
		/// </summary>
		/// <value>
		/// The PropertyChanging observable.
		/// </value>
		public IObservable<PropertyChangingEventArgs> PropertyChanging => Observable.Create<PropertyChangingEventArgs>(obs => {
			PropertyChangingEventHandler propertyChanging = (sender, e) => obs.OnNext(e);

			_data.PropertyChanging += propertyChanging;

			return Disposable.Create(() => _data.PropertyChanging -= propertyChanging);
		});

		/// <summary>
		/// Gets the BindingContextChanged observable.
		/// </summary>
		/// <value>
		/// The BindingContextChanged observable.
		/// </value>
		public IObservable<EventArgs> BindingContextChanged => Observable.Create<EventArgs>(obs => {
			// The sender is discarded, so a subscriber that needs the page must take it from this
			// wrapper's owner, not from the stream.
			EventHandler bindingContextChanged = (sender, e) => obs.OnNext(e);

			_data.BindingContextChanged += bindingContextChanged;

			return Disposable.Create(() => _data.BindingContextChanged -= bindingContextChanged);
		});

		/// <summary>
		/// Gets the ChildAdded observable.
		/// </summary>
		/// <value>
		/// The ChildAdded observable.
		/// </value>
		public IObservable<ElementEventArgs> ChildAdded => Observable.Create<ElementEventArgs>(obs => {
			EventHandler<ElementEventArgs> childAdded = (sender, e) => obs.OnNext(e);

			_data.ChildAdded += childAdded;

			return Disposable.Create(() => _data.ChildAdded -= childAdded);
		});

		/// <summary>
		/// Gets the ChildRemoved observable.
		/// </summary>
		/// <value>
		/// The ChildRemoved observable.
		/// </value>
		public IObservable<ElementEventArgs> ChildRemoved => Observable.Create<ElementEventArgs>(obs => {
			EventHandler<ElementEventArgs> childRemoved = (sender, e) => obs.OnNext(e);

			_data.ChildRemoved += childRemoved;

			return Disposable.Create(() => _data.ChildRemoved -= childRemoved);
		});

		/// <summary>
		/// Gets the DescendantAdded observable.
		/// </summary>
		/// <value>
		/// The DescendantAdded observable.
		/// </value>
		public IObservable<ElementEventArgs> DescendantAdded => Observable.Create<ElementEventArgs>(obs => {
			EventHandler<ElementEventArgs> descendantAdded = (sender, e) => obs.OnNext(e);

			_data.DescendantAdded += descendantAdded;

			return Disposable.Create(() => _data.DescendantAdded -= descendantAdded);
		});

		/// <summary>
		/// Gets the DescendantRemoved observable.
		/// </summary>
		/// <value>
		/// The DescendantRemoved observable.
		/// </value>
		public IObservable<ElementEventArgs> DescendantRemoved => Observable.Create<ElementEventArgs>(obs => {
			EventHandler<ElementEventArgs> descendantRemoved = (sender, e) => obs.OnNext(e);

			_data.DescendantRemoved += descendantRemoved;

			return Disposable.Create(() => _data.DescendantRemoved -= descendantRemoved);
		});

		/// <summary>
		/// Gets the PlatformSet observable.
		/// </summary>
		/// <value>
		/// The PlatformSet observable.
		/// </value>
		public IObservable<EventArgs> PlatformSet => Observable.Create<EventArgs>(obs => {
			EventHandler platformSet = (sender, e) => obs.OnNext(e);

			_data.PlatformSet += platformSet;

			return Disposable.Create(() => _data.PlatformSet -= platformSet);
		});

		/// <summary>
		/// Gets the ChildrenReordered observable.
		/// </summary>
		/// <value>
		/// The ChildrenReordered observable.
		/// </value>
		public IObservable<EventArgs> ChildrenReordered => Observable.Create<EventArgs>(obs => {
			// The stream never calls OnCompleted or OnError, so it stays open until the subscriber
			// disposes it, even after the page has gone.
			EventHandler childrenReordered = (sender, e) => obs.OnNext(e);

			_data.ChildrenReordered += childrenReordered;

			return Disposable.Create(() => _data.ChildrenReordered -= childrenReordered);
		});

		/// <summary>
		/// Gets the Focused observable.
		/// </summary>
		/// <value>
		/// The Focused observable.
		/// </value>
		public IObservable<FocusEventArgs> Focused => Observable.Create<FocusEventArgs>(obs => {
			EventHandler<FocusEventArgs> focused = (sender, e) => obs.OnNext(e);

			_data.Focused += focused;

			return Disposable.Create(() => _data.Focused -= focused);
		});

		/// <summary>
		/// Gets the MeasureInvalidated observable.
		/// </summary>
		/// <value>
		/// The MeasureInvalidated observable.
		/// </value>
		public IObservable<EventArgs> MeasureInvalidated => Observable.Create<EventArgs>(obs => {
			EventHandler measureInvalidated = (sender, e) => obs.OnNext(e);

			_data.MeasureInvalidated += measureInvalidated;

			return Disposable.Create(() => _data.MeasureInvalidated -= measureInvalidated);
		});

		/// <summary>
		/// Gets the SizeChanged observable.
		/// </summary>
		/// <value>
		/// The SizeChanged observable.
		/// </value>
		public IObservable<EventArgs> SizeChanged => Observable.Create<EventArgs>(obs => {
			EventHandler sizeChanged = (sender, e) => obs.OnNext(e);

			_data.SizeChanged += sizeChanged;

			return Disposable.Create(() => _data.SizeChanged -= sizeChanged);
		});

		/// <summary>
		/// Gets the Unfocused observable.
		/// </summary>
		/// <value>
		/// The Unfocused observable.
		/// </value>
		public IObservable<FocusEventArgs> Unfocused => Observable.Create<FocusEventArgs>(obs => {
			EventHandler<FocusEventArgs> unfocused = (sender, e) => obs.OnNext(e);

			_data.Unfocused += unfocused;

			return Disposable.Create(() => _data.Unfocused -= unfocused);
		});

		/// <summary>
		/// Gets the BatchCommitted observable.
		/// </summary>
		/// <value>
		/// The BatchCommitted observable.
		/// </value>
		public IObservable<EventArg<VisualElement>> BatchCommitted => Observable.Create<EventArg<VisualElement>>(obs => {
			// BatchCommitted carries its own argument type, so the observable is typed to match it
			// rather than to plain EventArgs.
			EventHandler<EventArg<VisualElement>> batchCommitted = (sender, e) => obs.OnNext(e);

			_data.BatchCommitted += batchCommitted;

			return Disposable.Create(() => _data.BatchCommitted -= batchCommitted);
		});

		/// <summary>
		/// Gets the FocusChangeRequested observable.
		/// </summary>
		/// <value>
		/// The FocusChangeRequested observable.
		/// </value>
		public IObservable<VisualElement.FocusRequestArgs> FocusChangeRequested => Observable.Create<VisualElement.FocusRequestArgs>(obs => {
			// The request args are passed through by reference, so a subscriber can see or change
			// them before the event's later handlers run.
			EventHandler<VisualElement.FocusRequestArgs> focusChangeRequested = (sender, e) => obs.OnNext(e);

			_data.FocusChangeRequested += focusChangeRequested;

			return Disposable.Create(() => _data.FocusChangeRequested -= focusChangeRequested);
		});

		/// <summary>
		/// Gets the LayoutChanged observable.
		/// </summary>
		/// <value>
		/// The LayoutChanged observable.
		/// </value>
		public IObservable<EventArgs> LayoutChanged => Observable.Create<EventArgs>(obs => {
			EventHandler layoutChanged = (sender, e) => obs.OnNext(e);

			_data.LayoutChanged += layoutChanged;

			return Disposable.Create(() => _data.LayoutChanged -= layoutChanged);
		});

		/// <summary>
		/// Gets the Appearing observable.
		/// </summary>
		/// <value>
		/// The Appearing observable.
		/// </value>
		public IObservable<EventArgs> Appearing => Observable.Create<EventArgs>(obs => {
			// Appearing can fire many times over a page's life, so a subscriber sees one value per
			// appearance, not just the first.
			EventHandler appearing = (sender, e) => obs.OnNext(e);

			_data.Appearing += appearing;

			return Disposable.Create(() => _data.Appearing -= appearing);
		});

		/// <summary>
		/// Gets the Disappearing observable.
		/// </summary>
		/// <value>
		/// The Disappearing observable.
		/// </value>
		public IObservable<EventArgs> Disappearing => Observable.Create<EventArgs>(obs => {
			// Disposing on Disappearing does not end other subscriptions. Each one is detached
			// only by its own disposal.
			EventHandler disappearing = (sender, e) => obs.OnNext(e);

			_data.Disappearing += disappearing;

			return Disposable.Create(() => _data.Disappearing -= disappearing);
		});
	}
}
