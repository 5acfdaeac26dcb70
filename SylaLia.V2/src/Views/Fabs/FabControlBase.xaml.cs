/*
 * Turns each event of a FabControlBase into an IObservable so callers can compose the events with
 * Reactive Extensions operators. Each property builds a new observable with Observable.Create, and
 * nothing is attached to the control until someone subscribes. On subscription, a local handler is
 * added to the event; it forwards only the event arguments and drops the sender. Disposing the
 * subscription removes that same handler. The streams only emit values, so a stream ends only when
 * its subscriber disposes it.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Fabs
{
    /// <summary>
    /// Wraps a single control and exposes one observable per event. It keeps no other state, so two
    /// wrappers over the same control behave alike.
    /// </summary>
    internal class RxFabControlBaseEvents
    {
        /// <summary>
        /// The control whose events are wrapped. It is assigned once in the constructor and read by
        /// each subscribe lambda at subscribe time, not when the observable is created.
        /// </summary>
        private readonly FabControlBase _data;

        /// <summary>
        /// Stores the reference without subscribing to anything; wiring to the events waits until
        /// an observable is subscribed.
        /// </summary>
        public RxFabControlBaseEvents(FabControlBase data)
        {
            _data = data;
        }

        /// <summary>
        /// Each read of this property returns a new cold observable. Two subscribers attach two
        /// separate handlers to PropertyChanged, and each one receives every change.
        /// </summary>
        public System.IObservable<System.ComponentModel.PropertyChangedEventArgs> PropertyChanged => 
            System.Reactive.Linq.Observable.Create<System.ComponentModel.PropertyChangedEventArgs>(obs =>
            {
                // The handler is declared inside the subscribe lambda, so each subscription gets
                // its own delegate instance. That is what lets the later -= remove exactly this
                // subscriber's handler and no other.
                void EventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e) =>
                    obs.OnNext(e);

                // Attaching happens synchronously during Subscribe, so events raised before this
                // point are not replayed to the observer.
                _data.PropertyChanged += EventHandler;

                // The returned disposable detaches the handler. If a subscriber never disposes it,
                // the control's event list keeps the handler, and through it the observer,
                // reachable for as long as the control lives.
                return System.Reactive.Disposables.Disposable.Create(() => _data.PropertyChanged -= EventHandler);
            });
        /// <summary>
        /// Uses the same pattern for PropertyChanging, which Xamarin.Forms raises before a bindable
        /// property takes its new value. This stream therefore sees a property name ahead of the
        /// matching PropertyChanged item.
        /// </summary>
        public System.IObservable<Xamarin.Forms.PropertyChangingEventArgs> PropertyChanging => 
            System.Reactive.Linq.Observable.Create<Xamarin.Forms.PropertyChangingEventArgs>(obs =>
            {
                void EventHandler(object sender, Xamarin.Forms.PropertyChangingEventArgs e) =>
                    obs.OnNext(e);

                _data.PropertyChanging += EventHandler;

                return System.Reactive.Disposables.Disposable.Create(() => _data.PropertyChanging -= EventHandler);
            });
        /// <summary>
        /// Emits plain EventArgs only. Because the sender is not forwarded, a subscriber that needs
        /// the new binding context must read it from the control itself.
        /// </summary>
        public System.IObservable<System.EventArgs> BindingContextChanged => 
            System.Reactive.Linq.Observable.Create<System.EventArgs>(obs =>
            {
                void EventHandler(object sender, System.EventArgs e) =>
                    obs.OnNext(e);

                _data.BindingContextChanged += EventHandler;

                return System.Reactive.Disposables.Disposable.Create(() => _data.BindingContextChanged -= EventHandler);
            });
        /// <summary>
        /// ChildAdded and ChildRemoved carry the affected element in ElementEventArgs.Element, so
        /// subscribers get the element without needing the sender.
        /// </summary>
        public System.IObservable<Xamarin.Forms.ElementEventArgs> ChildAdded => 
            System.Reactive.Linq.Observable.Create<Xamarin.Forms.ElementEventArgs>(obs =>
            {
                void EventHandler(object sender, Xamarin.Forms.ElementEventArgs e) =>
                    obs.OnNext(e);

                _data.ChildAdded += EventHandler;

                return System.Reactive.Disposables.Disposable.Create(() => _data.ChildAdded -= EventHandler);
            });
        public System.IObservable<Xamarin.Forms.ElementEventArgs> ChildRemoved => 
            System.Reactive.Linq.Observable.Create<Xamarin.Forms.ElementEventArgs>(obs =>
            {
                void EventHandler(object sender, Xamarin.Forms.ElementEventArgs e) =>
                    obs.OnNext(e);

                _data.ChildRemoved += EventHandler;

                return System.Reactive.Disposables.Disposable.Create(() => _data.ChildRemoved -= EventHandler);
            });
        /// <summary>
        /// The descendant streams report elements anywhere below the control rather than only
        /// direct children, with one item per event raised.
        /// </summary>
        public System.IObservable<Xamarin.Forms.ElementEventArgs> DescendantAdded => 
            System.Reactive.Linq.Observable.Create<Xamarin.Forms.ElementEventArgs>(obs =>
            {
                void EventHandler(object sender, Xamarin.Forms.ElementEventArgs e) =>
                    obs.OnNext(e);

                _data.DescendantAdded += EventHandler;

                return System.Reactive.Disposables.Disposable.Create(() => _data.DescendantAdded -= EventHandler);
            });
        public System.IObservable<Xamarin.Forms.ElementEventArgs> DescendantRemoved => 
            System.Reactive.Linq.Observable.Create<Xamarin.Forms.ElementEventArgs>(obs =>
            {
                void EventHandler(object sender, Xamarin.Forms.ElementEventArgs e) =>
                    obs.OnNext(e);

                _data.DescendantRemoved += EventHandler;

                return System.Reactive.Disposables.Disposable.Create(() => _data.DescendantRemoved -= EventHandler);
            });
        public System.IObservable<System.EventArgs> PlatformSet => 
            System.Reactive.Linq.Observable.Create<System.EventArgs>(obs =>
            {
                void EventHandler(object sender, System.EventArgs e) =>
                    obs.OnNext(e);

                _data.PlatformSet += EventHandler;

                return System.Reactive.Disposables.Disposable.Create(() => _data.PlatformSet -= EventHandler);
            });
        public System.IObservable<System.EventArgs> ChildrenReordered => 
            System.Reactive.Linq.Observable.Create<System.EventArgs>(obs =>
            {
                void EventHandler(object sender, System.EventArgs e) =>
                    obs.OnNext(e);

                _data.ChildrenReordered += EventHandler;

                return System.Reactive.Disposables.Disposable.Create(() => _data.ChildrenReordered -= EventHandler);
            });
        /// <summary>
        /// Focused and Unfocused both use FocusEventArgs. If the two streams are merged, a
        /// subscriber can tell them apart only by reading IsFocused on each item.
        /// </summary>
        public System.IObservable<Xamarin.Forms.FocusEventArgs> Focused => 
            System.Reactive.Linq.Observable.Create<Xamarin.Forms.FocusEventArgs>(obs =>
            {
                void EventHandler(object sender, Xamarin.Forms.FocusEventArgs e) =>
                    obs.OnNext(e);

                _data.Focused += EventHandler;

                return System.Reactive.Disposables.Disposable.Create(() => _data.Focused -= EventHandler);
            });
        public System.IObservable<System.EventArgs> MeasureInvalidated => 
            System.Reactive.Linq.Observable.Create<System.EventArgs>(obs =>
            {
                void EventHandler(object sender, System.EventArgs e) =>
                    obs.OnNext(e);

                _data.MeasureInvalidated += EventHandler;

                return System.Reactive.Disposables.Disposable.Create(() => _data.MeasureInvalidated -= EventHandler);
            });
        /// <summary>
        /// Handlers run on whatever thread raises the event, and the wrapper schedules nothing. A
        /// frequently raised event such as SizeChanged produces one OnNext per raise, with no
        /// throttling here.
        /// </summary>
        public System.IObservable<System.EventArgs> SizeChanged => 
            System.Reactive.Linq.Observable.Create<System.EventArgs>(obs =>
            {
                void EventHandler(object sender, System.EventArgs e) =>
                    obs.OnNext(e);

                _data.SizeChanged += EventHandler;

                return System.Reactive.Disposables.Disposable.Create(() => _data.SizeChanged -= EventHandler);
            });
        public System.IObservable<Xamarin.Forms.FocusEventArgs> Unfocused => 
            System.Reactive.Linq.Observable.Create<Xamarin.Forms.FocusEventArgs>(obs =>
            {
                void EventHandler(object sender, Xamarin.Forms.FocusEventArgs e) =>
                    obs.OnNext(e);

                _data.Unfocused += EventHandler;

                return System.Reactive.Disposables.Disposable.Create(() => _data.Unfocused -= EventHandler);
            });
        /// <summary>
        /// The EventArg type comes from Xamarin.Forms.Internals, and the whole wrapper carrying the
        /// VisualElement is forwarded as the item.
        /// </summary>
        public System.IObservable<Xamarin.Forms.Internals.EventArg<Xamarin.Forms.VisualElement>> BatchCommitted => 
            System.Reactive.Linq.Observable.Create<Xamarin.Forms.Internals.EventArg<Xamarin.Forms.VisualElement>>(obs =>
            {
                void EventHandler(object sender, Xamarin.Forms.Internals.EventArg<Xamarin.Forms.VisualElement> e) =>
                    obs.OnNext(e);

                _data.BatchCommitted += EventHandler;

                return System.Reactive.Disposables.Disposable.Create(() => _data.BatchCommitted -= EventHandler);
            });
        /// <summary>
        /// Forwards the request object itself, so a subscriber sees the same FocusRequestArgs
        /// instance that the control's other handlers receive.
        /// </summary>
        public System.IObservable<Xamarin.Forms.VisualElement.FocusRequestArgs> FocusChangeRequested => 
            System.Reactive.Linq.Observable.Create<Xamarin.Forms.VisualElement.FocusRequestArgs>(obs =>
            {
                void EventHandler(object sender, Xamarin.Forms.VisualElement.FocusRequestArgs e) =>
                    obs.OnNext(e);

                _data.FocusChangeRequested += EventHandler;

                return System.Reactive.Disposables.Disposable.Create(() => _data.FocusChangeRequested -= EventHandler);
            });
        public System.IObservable<System.EventArgs> LayoutChanged => 
            System.Reactive.Linq.Observable.Create<System.EventArgs>(obs =>
            {
                void EventHandler(object sender, System.EventArgs e) =>
                    obs.OnNext(e);

                _data.LayoutChanged += EventHandler;

                return System.Reactive.Disposables.Disposable.Create(() => _data.LayoutChanged -= EventHandler);
            });
        /// <summary>
        /// This is the one stream whose item is a value type: each emission is the bool passed with
        /// ActivatedStateChanged, forwarded unchanged.
        /// </summary>
        public System.IObservable<bool> ActivatedStateChanged => 
            System.Reactive.Linq.Observable.Create<bool>(obs =>
            {
                void EventHandler(object sender, bool e) =>
                    obs.OnNext(e);

                _data.ActivatedStateChanged += EventHandler;

                return System.Reactive.Disposables.Disposable.Create(() => _data.ActivatedStateChanged -= EventHandler);
            });
    }
}
