/*
 * Turns each event of a LazyBindableStackLayout into an IObservable that attaches a handler on
 * subscribe and detaches it on dispose. Every property read builds a new observable, and every
 * subscription adds its own handler, so two subscribers mean two handlers on the layout. The
 * streams only emit OnNext with the event arguments and never complete or fail by themselves. They
 * run on whatever thread raises the event, since no scheduler is applied.
 */
namespace SylaLia.V2.Views.Layouts
{
    using System;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;

	/// <summary>
	/// Rx extender class for LazyBindableStackLayout
	/// </summary>
    internal class RxLazyBindableStackLayoutEvents
    {
        /// <summary>
        /// Stored as given, with no null check; the layout is first touched when a subscriber
        /// attaches. While a subscription is live, the layout holds a handler that references that
        /// subscriber.
        /// </summary>
        private readonly LazyBindableStackLayout _data;

        public RxLazyBindableStackLayoutEvents(LazyBindableStackLayout data)
        {
            _data = data;
        }

        public IObservable<System.ComponentModel.PropertyChangedEventArgs> PropertyChanged =>
           Observable.Create<System.ComponentModel.PropertyChangedEventArgs>(obs =>
           {
               // The sender is dropped; subscribers receive only the event arguments.
               System.ComponentModel.PropertyChangedEventHandler handler = (sender, e) => obs.OnNext(e);
               _data.PropertyChanged += handler;
               // Removal needs the same delegate instance that was added, which is why the handler
               // is kept in a local captured by the disposable.
               return Disposable.Create(() => _data.PropertyChanged -= handler);
           });

        /// <summary>
        /// Uses the Xamarin.Forms PropertyChangingEventArgs type, not the System.ComponentModel
        /// type used by PropertyChanged above.
        /// </summary>
        public IObservable<Xamarin.Forms.PropertyChangingEventArgs> PropertyChanging =>
           Observable.Create<Xamarin.Forms.PropertyChangingEventArgs>(obs =>
           {
               Xamarin.Forms.PropertyChangingEventHandler handler = (sender, e) => obs.OnNext(e);
               _data.PropertyChanging += handler;
               return Disposable.Create(() => _data.PropertyChanging -= handler);
           });

        /// <summary>
        /// BindingContextChanged is a plain EventHandler, so the stream carries EventArgs rather
        /// than the new context object.
        /// </summary>
        public IObservable<System.EventArgs> BindingContextChanged =>
           Observable.Create<System.EventArgs>(obs =>
           {
               EventHandler handler = (sender, e) => obs.OnNext(e);
               _data.BindingContextChanged += handler;
               return Disposable.Create(() => _data.BindingContextChanged -= handler);
           });

        /// <summary>
        /// Fires for direct children only; DescendantAdded below covers elements added at any
        /// depth.
        /// </summary>
        public IObservable<Xamarin.Forms.ElementEventArgs> ChildAdded =>
           Observable.Create<Xamarin.Forms.ElementEventArgs>(obs =>
           {
               EventHandler<Xamarin.Forms.ElementEventArgs> handler = (sender, e) => obs.OnNext(e);
               _data.ChildAdded += handler;
               return Disposable.Create(() => _data.ChildAdded -= handler);
           });

        public IObservable<Xamarin.Forms.ElementEventArgs> ChildRemoved =>
           Observable.Create<Xamarin.Forms.ElementEventArgs>(obs =>
           {
               EventHandler<Xamarin.Forms.ElementEventArgs> handler = (sender, e) => obs.OnNext(e);
               _data.ChildRemoved += handler;
               return Disposable.Create(() => _data.ChildRemoved -= handler);
           });

        public IObservable<Xamarin.Forms.ElementEventArgs> DescendantAdded =>
           Observable.Create<Xamarin.Forms.ElementEventArgs>(obs =>
           {
               EventHandler<Xamarin.Forms.ElementEventArgs> handler = (sender, e) => obs.OnNext(e);
               _data.DescendantAdded += handler;
               return Disposable.Create(() => _data.DescendantAdded -= handler);
           });

        /// <summary>
        /// The removed element is available from the args' Element property.
        /// </summary>
        public IObservable<Xamarin.Forms.ElementEventArgs> DescendantRemoved =>
           Observable.Create<Xamarin.Forms.ElementEventArgs>(obs =>
           {
               EventHandler<Xamarin.Forms.ElementEventArgs> handler = (sender, e) => obs.OnNext(e);
               _data.DescendantRemoved += handler;
               return Disposable.Create(() => _data.DescendantRemoved -= handler);
           });

        public IObservable<System.EventArgs> PlatformSet =>
           Observable.Create<System.EventArgs>(obs =>
           {
               EventHandler handler = (sender, e) => obs.OnNext(e);
               _data.PlatformSet += handler;
               return Disposable.Create(() => _data.PlatformSet -= handler);
           });

        /// <summary>
        /// Emits bare EventArgs, so the new child order has to be read from the layout itself.
        /// </summary>
        public IObservable<System.EventArgs> ChildrenReordered =>
           Observable.Create<System.EventArgs>(obs =>
           {
               EventHandler handler = (sender, e) => obs.OnNext(e);
               _data.ChildrenReordered += handler;
               return Disposable.Create(() => _data.ChildrenReordered -= handler);
           });

        /// <summary>
        /// Focused and Unfocused are separate streams; merge them to track focus state as one
        /// sequence.
        /// </summary>
        public IObservable<Xamarin.Forms.FocusEventArgs> Focused =>
           Observable.Create<Xamarin.Forms.FocusEventArgs>(obs =>
           {
               EventHandler<Xamarin.Forms.FocusEventArgs> handler = (sender, e) => obs.OnNext(e);
               _data.Focused += handler;
               return Disposable.Create(() => _data.Focused -= handler);
           });

        /// <summary>
        /// Carries bare EventArgs, so no size travels with the notification.
        /// </summary>
        public IObservable<System.EventArgs> MeasureInvalidated =>
           Observable.Create<System.EventArgs>(obs =>
           {
               EventHandler handler = (sender, e) => obs.OnNext(e);
               _data.MeasureInvalidated += handler;
               return Disposable.Create(() => _data.MeasureInvalidated -= handler);
           });

        public IObservable<System.EventArgs> SizeChanged =>
           Observable.Create<System.EventArgs>(obs =>
           {
               EventHandler handler = (sender, e) => obs.OnNext(e);
               _data.SizeChanged += handler;
               return Disposable.Create(() => _data.SizeChanged -= handler);
           });

        public IObservable<Xamarin.Forms.FocusEventArgs> Unfocused =>
           Observable.Create<Xamarin.Forms.FocusEventArgs>(obs =>
           {
               EventHandler<Xamarin.Forms.FocusEventArgs> handler = (sender, e) => obs.OnNext(e);
               _data.Unfocused += handler;
               return Disposable.Create(() => _data.Unfocused -= handler);
           });

        /// <summary>
        /// The args type comes from Xamarin.Forms.Internals; EventArg&lt;VisualElement&gt; wraps
        /// the element whose batch of property changes was committed.
        /// </summary>
        public IObservable<Xamarin.Forms.Internals.EventArg<Xamarin.Forms.VisualElement>> BatchCommitted =>
           Observable.Create<Xamarin.Forms.Internals.EventArg<Xamarin.Forms.VisualElement>>(obs =>
           {
               EventHandler<Xamarin.Forms.Internals.EventArg<Xamarin.Forms.VisualElement>> handler = (sender, e) => obs.OnNext(e);
               _data.BatchCommitted += handler;
               return Disposable.Create(() => _data.BatchCommitted -= handler);
           });

        /// <summary>
        /// Subscribers receive the same args object the layout raised. When a subscriber sets its
        /// Result synchronously inside OnNext, the code that raised the request sees that value.
        /// </summary>
        public IObservable<Xamarin.Forms.VisualElement.FocusRequestArgs> FocusChangeRequested =>
           Observable.Create<Xamarin.Forms.VisualElement.FocusRequestArgs>(obs =>
           {
               EventHandler<Xamarin.Forms.VisualElement.FocusRequestArgs> handler = (sender, e) => obs.OnNext(e);
               _data.FocusChangeRequested += handler;
               return Disposable.Create(() => _data.FocusChangeRequested -= handler);
           });

        /// <summary>
        /// As with every stream here, disposing the subscription is the only way its handler leaves
        /// the layout's LayoutChanged event.
        /// </summary>
        public IObservable<System.EventArgs> LayoutChanged =>
           Observable.Create<System.EventArgs>(obs =>
           {
               EventHandler handler = (sender, e) => obs.OnNext(e);
               _data.LayoutChanged += handler;
               return Disposable.Create(() => _data.LayoutChanged -= handler);
           });
    }
}
