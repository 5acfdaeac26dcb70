/*
 * Exposes each event of one WebView as an IObservable, so callers can combine them with Rx
 * operators instead of attaching handlers directly. Every property has the same shape: a fresh
 * Observable.Create sequence that, on each subscription, builds a handler forwarding only the
 * event args, attaches it to the wrapped WebView, and returns a disposable that detaches that same
 * handler. Nothing is hooked until Subscribe is called, and disposing the subscription is the only
 * way the handler is removed. No sequence ever signals completion or error.
 */
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms.Internals;
namespace Xamarin.Forms
{
	internal class RxWebViewEvents
	{
		/// <summary>
		/// The single WebView whose events every property below forwards. It is fixed at
		/// construction and shared by all subscriptions made through this instance.
		/// </summary>
		readonly WebView _data;
		/// <summary>
		/// The argument is stored without a null check, so a null WebView fails only later, when
		/// the first subscription tries to attach a handler.
		/// </summary>
		public RxWebViewEvents(WebView data)
		{
			_data = data;
		}
		/// <summary>
		/// Each read of this property returns a new cold sequence. Two subscribers produce two
		/// separate handlers on PropertyChanged, and each is removed independently.
		/// </summary>
		public IObservable<PropertyChangedEventArgs> PropertyChanged
		{
			get
			{
				// This lambda runs once per Subscribe call, not when the property is read.
				return Observable.Create<PropertyChangedEventArgs>(
					obs =>
					{
						// The sender is discarded, so subscribers receive only the
						// PropertyChangedEventArgs and must hold their own reference to the
						// WebView if they need it. OnNext is called on whatever thread raises the
						// event.
						PropertyChangedEventHandler eventHandler = (sender, e) => obs.OnNext(e);
						// While attached, the WebView's event holds the handler and therefore the
						// observer, which keeps the observer reachable until the subscription is
						// disposed.
						_data.PropertyChanged += eventHandler;
						// Removal must use the same delegate instance captured above.
						// Unsubscribing a newly written lambda would not match, and the handler
						// would stay attached.
						return Disposable.Create(() => _data.PropertyChanged -= eventHandler);
					});
			}
		}
		/// <summary>
		/// Follows the same pattern as PropertyChanged but delivers PropertyChangingEventArgs,
		/// raised before the value changes.
		/// </summary>
		public IObservable<PropertyChangingEventArgs> PropertyChanging
		{
			get
			{
				return Observable.Create<PropertyChangingEventArgs>(
					obs =>
					{
						PropertyChangingEventHandler eventHandler = (sender, e) => obs.OnNext(e);
						_data.PropertyChanging += eventHandler;
						return Disposable.Create(() => _data.PropertyChanging -= eventHandler);
					});
			}
		}
		public IObservable<EventArgs> BindingContextChanged
		{
			get
			{
				return Observable.Create<EventArgs>(
					obs =>
					{
						EventHandler eventHandler = (sender, e) => obs.OnNext(e);
						_data.BindingContextChanged += eventHandler;
						return Disposable.Create(() => _data.BindingContextChanged -= eventHandler);
					});
			}
		}
		/// <summary>
		/// ChildAdded, ChildRemoved and the Descendant pair below all deliver ElementEventArgs, so
		/// they can be combined with Observable.Merge without any conversion.
		/// </summary>
		public IObservable<ElementEventArgs> ChildAdded
		{
			get
			{
				return Observable.Create<ElementEventArgs>(
					obs =>
					{
						EventHandler<ElementEventArgs> eventHandler = (sender, e) => obs.OnNext(e);
						_data.ChildAdded += eventHandler;
						return Disposable.Create(() => _data.ChildAdded -= eventHandler);
					});
			}
		}
		public IObservable<ElementEventArgs> ChildRemoved
		{
			get
			{
				return Observable.Create<ElementEventArgs>(
					obs =>
					{
						EventHandler<ElementEventArgs> eventHandler = (sender, e) => obs.OnNext(e);
						_data.ChildRemoved += eventHandler;
						return Disposable.Create(() => _data.ChildRemoved -= eventHandler);
					});
			}
		}
		public IObservable<ElementEventArgs> DescendantAdded
		{
			get
			{
				return Observable.Create<ElementEventArgs>(
					obs =>
					{
						EventHandler<ElementEventArgs> eventHandler = (sender, e) => obs.OnNext(e);
						_data.DescendantAdded += eventHandler;
						return Disposable.Create(() => _data.DescendantAdded -= eventHandler);
					});
			}
		}
		public IObservable<ElementEventArgs> DescendantRemoved
		{
			get
			{
				return Observable.Create<ElementEventArgs>(
					obs =>
					{
						EventHandler<ElementEventArgs> eventHandler = (sender, e) => obs.OnNext(e);
						_data.DescendantRemoved += eventHandler;
						return Disposable.Create(() => _data.DescendantRemoved -= eventHandler);
					});
			}
		}
		/// <summary>
		/// The remaining properties are each written on one line but keep the same attach, forward
		/// and detach structure.
		/// </summary>
		public IObservable<EventArgs> PlatformSet
		{
			get
			{
				return Observable.Create<EventArgs>(obs => {                    EventHandler eventHandler = (sender, e) => obs.OnNext(e);                    _data.PlatformSet += eventHandler;                    return Disposable.Create(() => _data.PlatformSet -= eventHandler); });
			}
		}
		public IObservable<EventArgs> ChildrenReordered
		{
			get
			{
				return Observable.Create<EventArgs>(obs => {                    EventHandler eventHandler = (sender, e) => obs.OnNext(e);                    _data.ChildrenReordered += eventHandler;                    return Disposable.Create(() => _data.ChildrenReordered -= eventHandler); });
			}
		}
		/// <summary>
		/// Focused and Unfocused both carry FocusEventArgs and can be merged into a single focus
		/// stream.
		/// </summary>
		public IObservable<FocusEventArgs> Focused
		{
			get
			{
				return Observable.Create<FocusEventArgs>(obs => {                    EventHandler<FocusEventArgs> eventHandler = (sender, e) => obs.OnNext(e);                    _data.Focused += eventHandler;                    return Disposable.Create(() => _data.Focused -= eventHandler); });
			}
		}
		public IObservable<EventArgs> MeasureInvalidated
		{
			get
			{
				return Observable.Create<EventArgs>(obs => {                EventHandler eventHandler = (sender, e) => obs.OnNext(e);                _data.MeasureInvalidated += eventHandler;                return Disposable.Create(() => _data.MeasureInvalidated -= eventHandler); });
			}
		}
		public IObservable<EventArgs> SizeChanged
		{
			get
			{
				return Observable.Create<EventArgs>(obs => {                    EventHandler eventHandler = (sender, e) => obs.OnNext(e);                    _data.SizeChanged += eventHandler;                    return Disposable.Create(() => _data.SizeChanged -= eventHandler); });
			}
		}
		public IObservable<FocusEventArgs> Unfocused
		{
			get
			{
				return Observable.Create<FocusEventArgs>(obs => {                    EventHandler<FocusEventArgs> eventHandler = (sender, e) => obs.OnNext(e);                    _data.Unfocused += eventHandler;                    return Disposable.Create(() => _data.Unfocused -= eventHandler); });
			}
		}
		/// <summary>
		/// The args type EventArg&lt;VisualElement&gt; comes from the Xamarin.Forms.Internals
		/// import above.
		/// </summary>
		public IObservable<EventArg<VisualElement>> BatchCommitted
		{
			get
			{
				return Observable.Create<EventArg<VisualElement>>(obs => {                    EventHandler<EventArg<VisualElement>> eventHandler = (sender, e) => obs.OnNext(e);                    _data.BatchCommitted += eventHandler;                    return Disposable.Create(() => _data.BatchCommitted -= eventHandler); });
			}
		}
		/// <summary>
		/// The args type is VisualElement.FocusRequestArgs, a type nested in VisualElement.
		/// </summary>
		public IObservable<VisualElement.FocusRequestArgs> FocusChangeRequested
		{
			get
			{
				return Observable.Create<VisualElement.FocusRequestArgs>(obs => {                    EventHandler<VisualElement.FocusRequestArgs> eventHandler = (sender, e) => obs.OnNext(e);                    _data.FocusChangeRequested += eventHandler;                    return Disposable.Create(() => _data.FocusChangeRequested -= eventHandler); });
			}
		}
		public IObservable<WebNavigatedEventArgs> Navigated
		{
			get
			{
				return Observable.Create<WebNavigatedEventArgs>(obs => {                    EventHandler<WebNavigatedEventArgs> eventHandler = (sender, e) => obs.OnNext(e);                    _data.Navigated += eventHandler;                    return Disposable.Create(() => _data.Navigated -= eventHandler); });
			}
		}
		/// <summary>
		/// OnNext runs synchronously inside the handler, so a subscriber can still change the
		/// WebNavigatingEventArgs, for example its Cancel flag, before the WebView reads it. Moving
		/// delivery to another scheduler with ObserveOn would lose that window.
		/// </summary>
		public IObservable<WebNavigatingEventArgs> Navigating
		{
			get
			{
				return Observable.Create<WebNavigatingEventArgs>(obs => {                    EventHandler<WebNavigatingEventArgs> eventHandler = (sender, e) => obs.OnNext(e);                    _data.Navigating += eventHandler;                    return Disposable.Create(() => _data.Navigating -= eventHandler); });
			}
		}
		/// <summary>
		/// The args type here has the same name as the property, EvalRequested, and comes from the
		/// Internals namespace.
		/// </summary>
		public IObservable<EvalRequested> EvalRequested
		{
			get
			{
				return Observable.Create<EvalRequested>(obs => {                    EventHandler<EvalRequested> eventHandler = (sender, e) => obs.OnNext(e);                    _data.EvalRequested += eventHandler;                    return Disposable.Create(() => _data.EvalRequested -= eventHandler); });
			}
		}
		/// <summary>
		/// The three request events below carry plain EventArgs, so subscribers learn only that a
		/// back, forward or reload request was raised.
		/// </summary>
		public IObservable<EventArgs> GoBackRequested
		{
			get
			{
				return Observable.Create<EventArgs>(obs => {                    EventHandler eventHandler = (sender, e) => obs.OnNext(e);                    _data.GoBackRequested += eventHandler;                    return Disposable.Create(() => _data.GoBackRequested -= eventHandler); });
			}
		}
		public IObservable<EventArgs> GoForwardRequested
		{
			get
			{
				return Observable.Create<EventArgs>(obs => {                    EventHandler eventHandler = (sender, e) => obs.OnNext(e);                    _data.GoForwardRequested += eventHandler;                    return Disposable.Create(() => _data.GoForwardRequested -= eventHandler); });
			}
		}
		public IObservable<EventArgs> ReloadRequested
		{
			get
			{
				// Like every sequence here, this one never completes, so operators that wait for
				// completion, such as ToList or LastAsync, would not return.
				return Observable.Create<EventArgs>(obs => {                    EventHandler eventHandler = (sender, e) => obs.OnNext(e);                    _data.ReloadRequested += eventHandler;                    return Disposable.Create(() => _data.ReloadRequested -= eventHandler); });
			}
		}
	}
}
