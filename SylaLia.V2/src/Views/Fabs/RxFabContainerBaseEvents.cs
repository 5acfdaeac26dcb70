/*
 * Exposes each event of a FabContainerBase as an IObservable, so callers can use Rx operators
 * instead of adding and removing handlers by hand. Every property follows the same pattern:
 * Observable.Create waits until Subscribe, then attaches a new handler to the wrapped element's
 * event and returns a disposable that detaches it. The only shared state is the element passed to
 * the constructor, and no subscription touches another. No sequence ever completes or fails on its
 * own, so disposing the subscription is what ends it and releases the handler.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Fabs 
{
    /// <summary>
    /// Creating or holding an instance subscribes to nothing; handlers sit on the element only
    /// while some returned observable has an undisposed subscription.
    /// </summary>
    internal class RxFabContainerBaseEvents
    {
        /// <summary>
        /// The element whose events are bridged; it is set once in the constructor and never
        /// replaced.
        /// </summary>
        readonly FabContainerBase _data;

        /// <summary>
        /// There is no null check here, so a null element does not fail at construction, only when
        /// a subscription tries to attach a handler to it.
        /// </summary>
        public RxFabContainerBaseEvents(FabContainerBase data)
        {
            _data = data;
        }

        /// <summary>
        /// The getter builds a new cold observable on every access; subscribing twice attaches two
        /// separate handlers, and each raise of the event then reaches both subscribers.
        /// </summary>
        public IObservable<System.ComponentModel.PropertyChangedEventArgs> PropertyChanged => Observable.Create<System.ComponentModel.PropertyChangedEventArgs>(
            obs =>
            {
                // Only the event args go to OnNext and the sender is dropped, so a subscriber that
                // needs the source must use the element it wrapped. Delivery is synchronous, on
                // whatever thread raises the event.
                System.ComponentModel.PropertyChangedEventHandler handler = (sender, e) => obs.OnNext(e);
                _data.PropertyChanged += handler;
                // The handler is kept in a local so removal uses the same delegate instance; a new
                // but identical lambda would not match, and the element would keep the observer
                // reachable.
                return Disposable.Create(() => _data.PropertyChanged -= handler);
            });

        /// <summary>
        /// This uses the same pattern as PropertyChanged, but for the notification that comes
        /// before a property value changes.
        /// </summary>
        public IObservable<PropertyChangingEventArgs> PropertyChanging => Observable.Create<PropertyChangingEventArgs>(
            obs =>
            {
                PropertyChangingEventHandler handler = (sender, e) => obs.OnNext(e);
                _data.PropertyChanging += handler;
                return Disposable.Create(() => _data.PropertyChanging -= handler);
            });

        public IObservable<EventArgs> BindingContextChanged => Observable.Create<EventArgs>(
            obs =>
            {
                EventHandler handler = (sender, e) => obs.OnNext(e);
                _data.BindingContextChanged += handler;
                return Disposable.Create(() => _data.BindingContextChanged -= handler);
            });

        /// <summary>
        /// This member and the three below it share the same attach-on-subscribe, detach-on-dispose
        /// pattern; each emits the ElementEventArgs from its event.
        /// </summary>
        public IObservable<ElementEventArgs> ChildAdded => Observable.Create<ElementEventArgs>(
            obs =>
            {
                EventHandler<ElementEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.ChildAdded += handler;
                return Disposable.Create(() => _data.ChildAdded -= handler);
            });

        public IObservable<ElementEventArgs> ChildRemoved => Observable.Create<ElementEventArgs>(
            obs =>
            {
                EventHandler<ElementEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.ChildRemoved += handler;
                return Disposable.Create(() => _data.ChildRemoved -= handler);
            });

        public IObservable<ElementEventArgs> DescendantAdded => Observable.Create<ElementEventArgs>(
            obs =>
            {
                EventHandler<ElementEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.DescendantAdded += handler;
                return Disposable.Create(() => _data.DescendantAdded -= handler);
            });

        public IObservable<ElementEventArgs> DescendantRemoved => Observable.Create<ElementEventArgs>(
            obs =>
            {
                EventHandler<ElementEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.DescendantRemoved += handler;
                return Disposable.Create(() => _data.DescendantRemoved -= handler);
            });

        public IObservable<EventArgs> PlatformSet => Observable.Create<EventArgs>(
            obs =>
            {
                EventHandler handler = (sender, e) => obs.OnNext(e);
                _data.PlatformSet += handler;
                return Disposable.Create(() => _data.PlatformSet -= handler);
            });

        public IObservable<EventArgs> ChildrenReordered => Observable.Create<EventArgs>(
            obs =>
            {
                EventHandler handler = (sender, e) => obs.OnNext(e);
                _data.ChildrenReordered += handler;
                return Disposable.Create(() => _data.ChildrenReordered -= handler);
            });

        /// <summary>
        /// Focused and Unfocused are separate streams with the same args type, so tracking focus in
        /// both directions needs both subscriptions.
        /// </summary>
        public IObservable<FocusEventArgs> Focused => Observable.Create<FocusEventArgs>(
            obs =>
            {
                EventHandler<FocusEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.Focused += handler;
                return Disposable.Create(() => _data.Focused -= handler);
            });

        public IObservable<EventArgs> MeasureInvalidated => Observable.Create<EventArgs>(
            obs =>
            {
                EventHandler handler = (sender, e) => obs.OnNext(e);
                _data.MeasureInvalidated += handler;
                return Disposable.Create(() => _data.MeasureInvalidated -= handler);
            });

        public IObservable<EventArgs> SizeChanged => Observable.Create<EventArgs>(
            obs =>
            {
                EventHandler handler = (sender, e) => obs.OnNext(e);
                _data.SizeChanged += handler;
                return Disposable.Create(() => _data.SizeChanged -= handler);
            });

        public IObservable<FocusEventArgs> Unfocused => Observable.Create<FocusEventArgs>(
            obs =>
            {
                EventHandler<FocusEventArgs> handler = (sender, e) => obs.OnNext(e);
                _data.Unfocused += handler;
                return Disposable.Create(() => _data.Unfocused -= handler);
            });

        /// <summary>
        /// The args type comes from Xamarin.Forms.Internals, so subscribers to this stream depend
        /// on that namespace's wrapper type.
        /// </summary>
        public IObservable<Xamarin.Forms.Internals.EventArg<VisualElement>> BatchCommitted => Observable.Create<Xamarin.Forms.Internals.EventArg<VisualElement>>(
            obs =>
            {
                EventHandler<Xamarin.Forms.Internals.EventArg<VisualElement>> handler = (sender, e) => obs.OnNext(e);
                _data.BatchCommitted += handler;
                return Disposable.Create(() => _data.BatchCommitted -= handler);
            });

        public IObservable<VisualElement.FocusRequestArgs> FocusChangeRequested => Observable.Create<VisualElement.FocusRequestArgs>(
            obs =>
            {
                EventHandler<VisualElement.FocusRequestArgs> handler = (sender, e) => obs.OnNext(e);
                _data.FocusChangeRequested += handler;
                return Disposable.Create(() => _data.FocusChangeRequested -= handler);
            });

        public IObservable<EventArgs> LayoutChanged => Observable.Create<EventArgs>(
            obs =>
            {
                EventHandler handler = (sender, e) => obs.OnNext(e);
                _data.LayoutChanged += handler;
                return Disposable.Create(() => _data.LayoutChanged -= handler);
            });

        /// <summary>
        /// Unlike the other streams, this one emits the bool the event carries, so subscribers
        /// receive plain true or false values rather than an args object.
        /// </summary>
        public IObservable<bool> ActivatedStateChanged => Observable.Create<bool>(
            obs =>
            {
                EventHandler<bool> handler = (sender, e) => obs.OnNext(e);
                _data.ActivatedStateChanged += handler;
                // Disposal is the only way this handler is removed; because OnCompleted is never
                // called, a subscription left undisposed keeps the handler attached to the
                // element.
                return Disposable.Create(() => _data.ActivatedStateChanged -= handler);
            });
    }
}
