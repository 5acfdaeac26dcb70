/*
 * Wraps each event of one CollectionView as an IObservable so the events can be composed with
 * Reactive Extensions operators. Every property follows one pattern: Observable.Create attaches a
 * local handler to the element's event when someone subscribes, passes each event argument to that
 * observer, and detaches the handler when the subscription is disposed. Nothing is attached until
 * a subscription exists, each subscription gets its own handler, and the sender argument is
 * dropped. None of the sequences calls OnCompleted or OnError, so disposing the subscription is
 * the only way to end one.
 */
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    internal class RxCollectionViewEvents
    {
        /// <summary>
        /// The one element whose events every property adapts; it is set once in the constructor
        /// and read again at each subscription.
        /// </summary>
        private readonly CollectionView _data;
        /// <summary>
        /// There is no null check here; a null element would only show up as a
        /// NullReferenceException when a subscription tries to attach its handler.
        /// </summary>
        public RxCollectionViewEvents(CollectionView data) => _data = data;

        /// <summary>
        /// The property is expression-bodied, so each read builds a new observable, and two
        /// separate subscriptions attach two independent handlers.
        /// </summary>
        public IObservable<PropertyChangedEventArgs> PropertyChanged => Observable.Create<PropertyChangedEventArgs>(obs =>
        {
            // OnNext runs synchronously on whatever thread raises the event, and the raising code
            // waits until the observer's chain returns.
            void Handler(object sender, PropertyChangedEventArgs e) => obs.OnNext(e);
            _data.PropertyChanged += Handler;
            // The lambda captures the same local Handler delegate, so -= removes exactly the
            // instance added above. Disposing twice does no harm, because Disposable.Create runs
            // its action only once.
            return Disposable.Create(() => _data.PropertyChanged -= Handler);
        });
        /// <summary>
        /// This uses the same subscribe, forward and detach pattern as PropertyChanged. Each
        /// property below repeats it and differs only in the event and argument type.
        /// </summary>
        public IObservable<PropertyChangingEventArgs> PropertyChanging => Observable.Create<PropertyChangingEventArgs>(obs =>
        {
            void Handler(object sender, PropertyChangingEventArgs e) => obs.OnNext(e);
            _data.PropertyChanging += Handler;
            return Disposable.Create(() => _data.PropertyChanging -= Handler);
        });
        public IObservable<EventArgs> BindingContextChanged => Observable.Create<EventArgs>(obs =>
        {
            void Handler(object sender, EventArgs e) => obs.OnNext(e);
            _data.BindingContextChanged += Handler;
            return Disposable.Create(() => _data.BindingContextChanged -= Handler);
        });
        public IObservable<ElementEventArgs> ChildAdded => Observable.Create<ElementEventArgs>(obs =>
        {
            void Handler(object sender, ElementEventArgs e) => obs.OnNext(e);
            _data.ChildAdded += Handler;
            return Disposable.Create(() => _data.ChildAdded -= Handler);
        });
        public IObservable<ElementEventArgs> ChildRemoved => Observable.Create<ElementEventArgs>(obs =>
        {
            void Handler(object sender, ElementEventArgs e) => obs.OnNext(e);
            _data.ChildRemoved += Handler;
            return Disposable.Create(() => _data.ChildRemoved -= Handler);
        });
        public IObservable<ElementEventArgs> DescendantAdded => Observable.Create<ElementEventArgs>(obs =>
        {
            void Handler(object sender, ElementEventArgs e) => obs.OnNext(e);
            _data.DescendantAdded += Handler;
            return Disposable.Create(() => _data.DescendantAdded -= Handler);
        });
        public IObservable<ElementEventArgs> DescendantRemoved => Observable.Create<ElementEventArgs>(obs =>
        {
            void Handler(object sender, ElementEventArgs e) => obs.OnNext(e);
            _data.DescendantRemoved += Handler;
            return Disposable.Create(() => _data.DescendantRemoved -= Handler);
        });
        public IObservable<EventArgs> PlatformSet => Observable.Create<EventArgs>(obs =>
        {
            void Handler(object sender, EventArgs e) => obs.OnNext(e);
            _data.PlatformSet += Handler;
            return Disposable.Create(() => _data.PlatformSet -= Handler);
        });
        public IObservable<EventArgs> ChildrenReordered => Observable.Create<EventArgs>(obs =>
        {
            void Handler(object sender, EventArgs e) => obs.OnNext(e);
            _data.ChildrenReordered += Handler;
            return Disposable.Create(() => _data.ChildrenReordered -= Handler);
        });
        public IObservable<FocusEventArgs> Focused => Observable.Create<FocusEventArgs>(obs =>
        {
            void Handler(object sender, FocusEventArgs e) => obs.OnNext(e);
            _data.Focused += Handler;
            return Disposable.Create(() => _data.Focused -= Handler);
        });
        public IObservable<EventArgs> MeasureInvalidated => Observable.Create<EventArgs>(obs =>
        {
            void Handler(object sender, EventArgs e) => obs.OnNext(e);
            _data.MeasureInvalidated += Handler;
            return Disposable.Create(() => _data.MeasureInvalidated -= Handler);
        });
        public IObservable<EventArgs> SizeChanged => Observable.Create<EventArgs>(obs =>
        {
            void Handler(object sender, EventArgs e) => obs.OnNext(e);
            _data.SizeChanged += Handler;
            return Disposable.Create(() => _data.SizeChanged -= Handler);
        });
        public IObservable<FocusEventArgs> Unfocused => Observable.Create<FocusEventArgs>(obs =>
        {
            void Handler(object sender, FocusEventArgs e) => obs.OnNext(e);
            _data.Unfocused += Handler;
            return Disposable.Create(() => _data.Unfocused -= Handler);
        });
        /// <summary>
        /// EventArg&lt;VisualElement&gt; comes from the Xamarin.Forms.Internals namespace imported
        /// above.
        /// </summary>
        public IObservable<EventArg<VisualElement>> BatchCommitted => Observable.Create<EventArg<VisualElement>>(obs =>
        {
            void Handler(object sender, EventArg<VisualElement> e) => obs.OnNext(e);
            _data.BatchCommitted += Handler;
            return Disposable.Create(() => _data.BatchCommitted -= Handler);
        });
        /// <summary>
        /// The argument type is nested inside VisualElement, which is why the observable's type
        /// names it in full.
        /// </summary>
        public IObservable<VisualElement.FocusRequestArgs> FocusChangeRequested => Observable.Create<VisualElement.FocusRequestArgs>(obs =>
        {
            void Handler(object sender, VisualElement.FocusRequestArgs e) => obs.OnNext(e);
            _data.FocusChangeRequested += Handler;
            return Disposable.Create(() => _data.FocusChangeRequested -= Handler);
        });
        public IObservable<ScrollToRequestEventArgs> ScrollToRequested => Observable.Create<ScrollToRequestEventArgs>(obs =>
        {
            void Handler(object sender, ScrollToRequestEventArgs e) => obs.OnNext(e);
            _data.ScrollToRequested += Handler;
            return Disposable.Create(() => _data.ScrollToRequested -= Handler);
        });
        /// <summary>
        /// Each time the event is raised it becomes one OnNext, with no buffering or throttling
        /// here. Any rate limiting belongs in the subscriber's operator chain.
        /// </summary>
        public IObservable<ItemsViewScrolledEventArgs> Scrolled => Observable.Create<ItemsViewScrolledEventArgs>(obs =>
        {
            void Handler(object sender, ItemsViewScrolledEventArgs e) => obs.OnNext(e);
            _data.Scrolled += Handler;
            return Disposable.Create(() => _data.Scrolled -= Handler);
        });
        public IObservable<EventArgs> RemainingItemsThresholdReached => Observable.Create<EventArgs>(obs =>
        {
            void Handler(object sender, EventArgs e) => obs.OnNext(e);
            _data.RemainingItemsThresholdReached += Handler;
            return Disposable.Create(() => _data.RemainingItemsThresholdReached -= Handler);
        });
        /// <summary>
        /// Subscribing does not replay the current selection. Only changes raised after the handler
        /// is attached reach the observer.
        /// </summary>
        public IObservable<SelectionChangedEventArgs> SelectionChanged => Observable.Create<SelectionChangedEventArgs>(obs =>
        {
            void Handler(object sender, SelectionChangedEventArgs e) => obs.OnNext(e);
            _data.SelectionChanged += Handler;
            return Disposable.Create(() => _data.SelectionChanged -= Handler);
        });
    }
}
