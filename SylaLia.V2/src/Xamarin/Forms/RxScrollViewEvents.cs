/*
 * Exposes the events of one ScrollView as Rx observables, one property per event. Each property
 * builds a new observable with Observable.Create on every read; subscribing attaches a fresh
 * handler that forwards only the event arguments to OnNext, and disposing the subscription
 * detaches that same handler. The wrapper keeps no state beyond the ScrollView reference, so
 * nothing is buffered, replayed or shared between subscribers, and no sequence completes or errors
 * on its own.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    internal class RxScrollViewEvents
    {
        /// <summary>
        /// The only state; every observable reads this reference at subscription time, not when the
        /// property is read.
        /// </summary>
        private readonly ScrollView _data;

        /// <summary>
        /// The argument is stored unchecked, so a null ScrollView fails only when something
        /// subscribes and the handler is attached.
        /// </summary>
        public RxScrollViewEvents(ScrollView data) => _data = data;

        /// <summary>
        /// Cold observable: reading the property attaches nothing, and two subscribers attach two
        /// separate handlers and each receive every later change once.
        /// </summary>
        public IObservable<global::System.ComponentModel.PropertyChangedEventArgs> PropertyChanged => Observable.Create<global::System.ComponentModel.PropertyChangedEventArgs>(obs =>
        {
            // The handler lives in a local so the teardown below removes this exact delegate;
            // writing a new lambda in the removal would match nothing and leave the subscriber
            // attached. The sender is dropped and only the arguments flow on.
            global::System.ComponentModel.PropertyChangedEventHandler handler = (sender, e) => obs.OnNext(e);
            _data.PropertyChanged += handler;
            // Disposing the subscription detaches the handler, which lets the ScrollView release
            // its reference to the observer.
            return Disposable.Create(() => _data.PropertyChanged -= handler);
        });
            
        public IObservable<PropertyChangingEventArgs> PropertyChanging => Observable.Create<PropertyChangingEventArgs>(obs =>
        {
            // Uses the Xamarin.Forms PropertyChanging delegate type, unlike PropertyChanged above,
            // which uses the System.ComponentModel one.
            PropertyChangingEventHandler handler = (sender, e) => obs.OnNext(e);
            _data.PropertyChanging += handler;
            return Disposable.Create(() => _data.PropertyChanging -= handler);
        });
            
        public IObservable<global::System.EventArgs> BindingContextChanged => Observable.Create<global::System.EventArgs>(obs =>
        {
            EventHandler handler = (sender, e) => obs.OnNext(e);
            _data.BindingContextChanged += handler;
            return Disposable.Create(() => _data.BindingContextChanged -= handler);
        });
            
        public IObservable<ElementEventArgs> ChildAdded => Observable.Create<ElementEventArgs>(obs =>
        {
            // OnNext runs synchronously on whatever thread raises the event, so subscribers see no
            // scheduler hop unless they add one.
            EventHandler<ElementEventArgs> handler = (sender, e) => obs.OnNext(e);
            _data.ChildAdded += handler;
            return Disposable.Create(() => _data.ChildAdded -= handler);
        });
            
        public IObservable<ElementEventArgs> ChildRemoved => Observable.Create<ElementEventArgs>(obs =>
        {
            EventHandler<ElementEventArgs> handler = (sender, e) => obs.OnNext(e);
            _data.ChildRemoved += handler;
            return Disposable.Create(() => _data.ChildRemoved -= handler);
        });
            
        public IObservable<ElementEventArgs> DescendantAdded => Observable.Create<ElementEventArgs>(obs =>
        {
            EventHandler<ElementEventArgs> handler = (sender, e) => obs.OnNext(e);
            // Same attach and detach pattern as the child events, applied to the DescendantAdded
            // event.
            _data.DescendantAdded += handler;
            return Disposable.Create(() => _data.DescendantAdded -= handler);
        });
            
        public IObservable<ElementEventArgs> DescendantRemoved => Observable.Create<ElementEventArgs>(obs =>
        {
            EventHandler<ElementEventArgs> handler = (sender, e) => obs.OnNext(e);
            _data.DescendantRemoved += handler;
            return Disposable.Create(() => _data.DescendantRemoved -= handler);
        });
            
        public IObservable<global::System.EventArgs> PlatformSet => Observable.Create<global::System.EventArgs>(obs =>
        {
            EventHandler handler = (sender, e) => obs.OnNext(e);
            _data.PlatformSet += handler;
            return Disposable.Create(() => _data.PlatformSet -= handler);
        });
            
        public IObservable<global::System.EventArgs> ChildrenReordered => Observable.Create<global::System.EventArgs>(obs =>
        {
            EventHandler handler = (sender, e) => obs.OnNext(e);
            _data.ChildrenReordered += handler;
            return Disposable.Create(() => _data.ChildrenReordered -= handler);
        });
            
        public IObservable<FocusEventArgs> Focused => Observable.Create<FocusEventArgs>(obs =>
        {
            EventHandler<FocusEventArgs> handler = (sender, e) => obs.OnNext(e);
            _data.Focused += handler;
            return Disposable.Create(() => _data.Focused -= handler);
        });
            
        public IObservable<global::System.EventArgs> MeasureInvalidated => Observable.Create<global::System.EventArgs>(obs =>
        {
            EventHandler handler = (sender, e) => obs.OnNext(e);
            _data.MeasureInvalidated += handler;
            return Disposable.Create(() => _data.MeasureInvalidated -= handler);
        });
            
        public IObservable<global::System.EventArgs> SizeChanged => Observable.Create<global::System.EventArgs>(obs =>
        {
            EventHandler handler = (sender, e) => obs.OnNext(e);
            _data.SizeChanged += handler;
            return Disposable.Create(() => _data.SizeChanged -= handler);
        });
            
        public IObservable<FocusEventArgs> Unfocused => Observable.Create<FocusEventArgs>(obs =>
        {
            EventHandler<FocusEventArgs> handler = (sender, e) => obs.OnNext(e);
            _data.Unfocused += handler;
            return Disposable.Create(() => _data.Unfocused -= handler);
        });
            
        /// <summary>
        /// EventArg of VisualElement comes from Xamarin.Forms.Internals, which is why that
        /// namespace is imported.
        /// </summary>
        public IObservable<EventArg<VisualElement>> BatchCommitted => Observable.Create<EventArg<VisualElement>>(obs =>
        {
            EventHandler<EventArg<VisualElement>> handler = (sender, e) => obs.OnNext(e);
            _data.BatchCommitted += handler;
            return Disposable.Create(() => _data.BatchCommitted -= handler);
        });
            
        /// <summary>
        /// The argument type is nested in VisualElement, so it is written with its outer type name.
        /// </summary>
        public IObservable<VisualElement.FocusRequestArgs> FocusChangeRequested => Observable.Create<VisualElement.FocusRequestArgs>(obs =>
        {
            EventHandler<VisualElement.FocusRequestArgs> handler = (sender, e) => obs.OnNext(e);
            _data.FocusChangeRequested += handler;
            return Disposable.Create(() => _data.FocusChangeRequested -= handler);
        });
            
        public IObservable<global::System.EventArgs> LayoutChanged => Observable.Create<global::System.EventArgs>(obs =>
        {
            EventHandler handler = (sender, e) => obs.OnNext(e);
            _data.LayoutChanged += handler;
            return Disposable.Create(() => _data.LayoutChanged -= handler);
        });
            
        public IObservable<ScrollToRequestedEventArgs> ScrollToRequested => Observable.Create<ScrollToRequestedEventArgs>(obs =>
        {
            EventHandler<ScrollToRequestedEventArgs> handler = (sender, e) => obs.OnNext(e);
            // Only events raised after this line runs reach the observer; earlier scroll requests
            // are not replayed.
            _data.ScrollToRequested += handler;
            return Disposable.Create(() => _data.ScrollToRequested -= handler);
        });
            
        public IObservable<ScrolledEventArgs> Scrolled => Observable.Create<ScrolledEventArgs>(obs =>
        {
            EventHandler<ScrolledEventArgs> handler = (sender, e) => obs.OnNext(e);
            // Scrolled can fire often while the view moves; each call forwards its
            // ScrolledEventArgs unchanged with no throttling.
            _data.Scrolled += handler;
            return Disposable.Create(() => _data.Scrolled -= handler);
        });
            
    }
}
