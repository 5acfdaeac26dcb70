/*
 * Wraps each event of one Xamarin.Forms Editor as a Reactive Extensions observable, so callers can
 * compose editor events with Rx operators instead of attaching handlers by hand. Every property
 * follows the same pattern: Observable.Create attaches a fresh handler to the editor when someone
 * subscribes and returns a disposable that detaches that same handler. Nothing is hooked up until
 * subscription, and the only shared state is the wrapped editor.
 */
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	/// <summary>
	/// Holds no subscriptions of its own, so an instance can be created and discarded freely; each
	/// subscriber owns its disposable.
	/// </summary>
	internal class RxEditorEvents
	{
		/// <summary>
		/// The editor is not checked for null here. A null editor fails only when a subscription
		/// runs the += line, not at construction.
		/// </summary>
		readonly Editor _data;

        /// <summary>
        /// Building this object attaches no handlers; that happens per subscription in the
        /// properties below.
        /// </summary>
        public RxEditorEvents(Editor data) => _data = data;


        /// <summary>
        /// Each getter call builds a new cold observable. Two subscribers get two separate
        /// handlers, and each receives every event once. The sender is dropped, and only the event
        /// args reach OnNext.
        /// </summary>
        public IObservable<PropertyChangedEventArgs> PropertyChanged =>
                Observable.Create<PropertyChangedEventArgs>(obs =>
                {
                    // The delegate is held in a local so the disposal below removes exactly this
                    // instance. A second lambda there would be a different delegate, and the
                    // handler would stay attached.
                    PropertyChangedEventHandler evt = (sender, e) => obs.OnNext(e);
                    _data.PropertyChanged += evt;

                    // Disposing is the only way these sequences end, since no path calls
                    // OnCompleted or OnError. An undisposed subscription keeps the observer
                    // reachable from the editor's event.
                    return Disposable.Create(() => _data.PropertyChanged -= evt);
                });
        /// <summary>
        /// Same pattern as PropertyChanged, but it is raised before the value changes, so reading
        /// the property inside OnNext sees the old value.
        /// </summary>
        public IObservable<PropertyChangingEventArgs> PropertyChanging =>
                Observable.Create<PropertyChangingEventArgs>(obs =>
                {
                    PropertyChangingEventHandler evt = (sender, e) => obs.OnNext(e);
                    _data.PropertyChanging += evt;

                    return Disposable.Create(() => _data.PropertyChanging -= evt);
                });
        /// <summary>
        /// Carries plain EventArgs, so subscribers must read the new context from the editor
        /// itself.
        /// </summary>
        public IObservable<EventArgs> BindingContextChanged =>
                Observable.Create<EventArgs>(obs =>
                {
                    EventHandler evt = (sender, e) => obs.OnNext(e);
                    _data.BindingContextChanged += evt;

                    return Disposable.Create(() => _data.BindingContextChanged -= evt);
                });
        /// <summary>
        /// ChildAdded and ChildRemoved relay the editor's direct-child events, and the Descendant
        /// pair below relays their deeper counterparts, each with its own handler.
        /// </summary>
        public IObservable<ElementEventArgs> ChildAdded =>
                Observable.Create<ElementEventArgs>(obs =>
                {
                    EventHandler<ElementEventArgs> evt = (sender, e) => obs.OnNext(e);
                    _data.ChildAdded += evt;

                    return Disposable.Create(() => _data.ChildAdded -= evt);
                });
        public IObservable<ElementEventArgs> ChildRemoved =>
                Observable.Create<ElementEventArgs>(obs =>
                {
                    EventHandler<ElementEventArgs> evt = (sender, e) => obs.OnNext(e);
                    _data.ChildRemoved += evt;

                    return Disposable.Create(() => _data.ChildRemoved -= evt);
                });
        public IObservable<ElementEventArgs> DescendantAdded =>
                Observable.Create<ElementEventArgs>(obs =>
                {
                    EventHandler<ElementEventArgs> evt = (sender, e) => obs.OnNext(e);
                    _data.DescendantAdded += evt;

                    return Disposable.Create(() => _data.DescendantAdded -= evt);
                });
        public IObservable<ElementEventArgs> DescendantRemoved =>
                Observable.Create<ElementEventArgs>(obs =>
                {
                    EventHandler<ElementEventArgs> evt = (sender, e) => obs.OnNext(e);
                    _data.DescendantRemoved += evt;

                    return Disposable.Create(() => _data.DescendantRemoved -= evt);
                });
        public IObservable<EventArgs> PlatformSet =>
                Observable.Create<EventArgs>(obs =>
                {
                    EventHandler evt = (sender, e) => obs.OnNext(e);
                    _data.PlatformSet += evt;

                    return Disposable.Create(() => _data.PlatformSet -= evt);
                });
        public IObservable<EventArgs> ChildrenReordered =>
                Observable.Create<EventArgs>(obs =>
                {
                    EventHandler evt = (sender, e) => obs.OnNext(e);
                    _data.ChildrenReordered += evt;

                    return Disposable.Create(() => _data.ChildrenReordered -= evt);
                });
        /// <summary>
        /// OnNext runs synchronously on the thread that raised the event, so Rx operators such as
        /// ObserveOn are needed to move the work elsewhere.
        /// </summary>
        public IObservable<FocusEventArgs> Focused =>
                Observable.Create<FocusEventArgs>(obs =>
                {
                    EventHandler<FocusEventArgs> evt = (sender, e) => obs.OnNext(e);
                    _data.Focused += evt;

                    return Disposable.Create(() => _data.Focused -= evt);
                });
        public IObservable<EventArgs> MeasureInvalidated =>
                Observable.Create<EventArgs>(obs =>
                {
                    EventHandler evt = (sender, e) => obs.OnNext(e);
                    _data.MeasureInvalidated += evt;

                    return Disposable.Create(() => _data.MeasureInvalidated -= evt);
                });
        public IObservable<EventArgs> SizeChanged =>
                Observable.Create<EventArgs>(obs =>
                {
                    EventHandler evt = (sender, e) => obs.OnNext(e);
                    _data.SizeChanged += evt;

                    return Disposable.Create(() => _data.SizeChanged -= evt);
                });
        public IObservable<FocusEventArgs> Unfocused =>
                Observable.Create<FocusEventArgs>(obs =>
                {
                    EventHandler<FocusEventArgs> evt = (sender, e) => obs.OnNext(e);
                    _data.Unfocused += evt;

                    return Disposable.Create(() => _data.Unfocused -= evt);
                });
        /// <summary>
        /// EventArg&lt;VisualElement&gt; comes from Xamarin.Forms.Internals, which is why that
        /// namespace is imported.
        /// </summary>
        public IObservable<EventArg<VisualElement>> BatchCommitted =>
                Observable.Create<EventArg<VisualElement>>(obs =>
                {
                    EventHandler<EventArg<VisualElement>> evt = (sender, e) => obs.OnNext(e);
                    _data.BatchCommitted += evt;

                    return Disposable.Create(() => _data.BatchCommitted -= evt);
                });
        public IObservable<VisualElement.FocusRequestArgs> FocusChangeRequested =>
                Observable.Create<VisualElement.FocusRequestArgs>(obs =>
                {
                    EventHandler<VisualElement.FocusRequestArgs> evt = (sender, e) => obs.OnNext(e);
                    _data.FocusChangeRequested += evt;

                    return Disposable.Create(() => _data.FocusChangeRequested -= evt);
                });
        /// <summary>
        /// Emits once per TextChanged raise. For example, typing two characters yields two
        /// TextChangedEventArgs values, in the same order the editor raised them.
        /// </summary>
        public IObservable<TextChangedEventArgs> TextChanged =>
                Observable.Create<TextChangedEventArgs>(obs =>
                {
                    EventHandler<TextChangedEventArgs> evt = (sender, e) => obs.OnNext(e);
                    _data.TextChanged += evt;

                    return Disposable.Create(() => _data.TextChanged -= evt);
                });
        /// <summary>
        /// Despite its name, this sequence does not complete. Each Completed raise from the editor
        /// arrives as an ordinary OnNext.
        /// </summary>
        public IObservable<EventArgs> Completed =>
                Observable.Create<EventArgs>(obs =>
                {
                    EventHandler evt = (sender, e) => obs.OnNext(e);
                    _data.Completed += evt;

                    return Disposable.Create(() => _data.Completed -= evt);
                });
    }
}
