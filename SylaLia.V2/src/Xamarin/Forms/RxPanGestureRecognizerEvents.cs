using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Xamarin.Forms {
	/// <summary>
	/// The <see cref="PanGestureRecognizer" /> events.
	/// </summary>
	internal class RxPanGestureRecognizerEvents {
		/// <summary>
		/// The recognizer is captured once at construction, and every observable below attaches to
		/// this same instance.
		/// </summary>
		private readonly PanGestureRecognizer _data;

		/// <summary>
		/// Inits a new instance of the <see cref="RxPanGestureRecognizerEvents" /> class.
		/// </summary>
		public RxPanGestureRecognizerEvents(PanGestureRecognizer data) {
			_data = data;
		}

		/// <summary>
		/// Gets the PropertyChanged observable.
		/// </summary>
		/// <value>
		/// The PropertyChanged observable.
		/// </value>
		public IObservable<PropertyChangedEventArgs> PropertyChanged => Observable.Create<PropertyChangedEventArgs>(obs => {
			// Each subscriber gets its own handler, so subscribing twice attaches two handlers and
			// each sees every event.
			PropertyChangedEventHandler propertyChanged = (sender, e) => obs.OnNext(e);

			// Attachment happens only at subscribe time, so events raised before subscribing are
			// never replayed.
			_data.PropertyChanged += propertyChanged;

			// Disposing removes only this subscription's delegate and leaves handlers added
			// elsewhere in place.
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
		/// Gets the PanUpdated observable.
		/// </summary>
		/// <value>
		/// The PanUpdated observable.
		/// </value>
		public IObservable<PanUpdatedEventArgs> PanUpdated => Observable.Create<PanUpdatedEventArgs>(obs => {
			// Every pan status update, from start to completion or cancel, arrives as a separate
			// value on one open stream. The stream itself never completes.
			EventHandler<PanUpdatedEventArgs> panUpdated = (sender, e) => obs.OnNext(e);

			// The recognizer raises this event on the thread that delivers the gesture, and the
			// observer runs there too, as no scheduler is applied.
			_data.PanUpdated += panUpdated;

			// Without disposal the recognizer keeps the observer alive through this handler.
			return Disposable.Create(() => _data.PanUpdated -= panUpdated);
		});
	}
}
