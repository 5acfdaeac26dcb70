/*
 * Wraps a ContentView and a TapGestureRecognizer so that each of their events can be consumed as
 * an IObservable of its event args. Every property getter builds a new `Observable.Create`
 * sequence, and nothing is attached to the control until someone subscribes. Each subscription
 * then attaches its own handler, and disposing that subscription detaches the same handler. The
 * sequences forward only the event args, drop the sender, and never call OnCompleted or OnError,
 * so they run until disposed.
 */
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Reactive.Disposables;
namespace Xamarin.Forms
{
  /// <summary>
  /// Exposes every listed ContentView event through the same subscribe, forward and detach pattern.
  /// The only state it holds is the wrapped view.
  /// </summary>
  internal class RxContentViewEvents
  {
    /// <summary>
    /// The only shared state. Every observable of this instance attaches to and detaches from this
    /// one view.
    /// </summary>
    readonly ContentView _data;

    /// <summary>
    /// No null check is made here. A null view fails only when a sequence is subscribed, with a
    /// NullReferenceException at the `+=`.
    /// </summary>
    public RxContentViewEvents(ContentView data)
    {
      _data = data;
    }

    /// <summary>
    /// Being expression-bodied, each read of this property returns a distinct cold observable. Two
    /// subscribers to one observable still get two separate handlers on the view.
    /// </summary>
    public IObservable<PropertyChangedEventArgs> PropertyChanged =>
      Observable.Create<PropertyChangedEventArgs>(obs =>
      {
        // The delegate is held in a local so that the exact instance added below is the one
        // removed later. A new lambda in the dispose action would not match and would leave the
        // handler attached.
        PropertyChangedEventHandler handler = (sender, e) =>
          obs.OnNext(e);

        // Events raised before this line runs are not seen. OnNext is called on whatever thread
        // the view raises the event on.
        _data.PropertyChanged += handler;
        // Disposing the subscription is the only way this handler is ever removed from the view.
        return Disposable.Create(() => { _data.PropertyChanged -= handler; });
      });
       
    public IObservable<PropertyChangingEventArgs> PropertyChanging =>
      Observable.Create<PropertyChangingEventArgs>(obs =>
      {
        PropertyChangingEventHandler handler = (sender, e) =>
          obs.OnNext(e);

        _data.PropertyChanging += handler;
        return Disposable.Create(() => { _data.PropertyChanging -= handler; });
      });
       
    public IObservable<EventArgs> BindingContextChanged =>
      Observable.Create<EventArgs>(obs =>
      {
        EventHandler handler = (sender, e) =>
          obs.OnNext(e);

        _data.BindingContextChanged += handler;
        return Disposable.Create(() => { _data.BindingContextChanged -= handler; });
      });
       
    /// <summary>
    /// Fires for direct children of the view, while `DescendantAdded` below fires for any element
    /// further down the tree.
    /// </summary>
    public IObservable<ElementEventArgs> ChildAdded =>
      Observable.Create<ElementEventArgs>(obs =>
      {
        EventHandler<ElementEventArgs> handler = (sender, e) =>
          obs.OnNext(e);

        _data.ChildAdded += handler;
        return Disposable.Create(() => { _data.ChildAdded -= handler; });
      });
       
    public IObservable<ElementEventArgs> ChildRemoved =>
      Observable.Create<ElementEventArgs>(obs =>
      {
        EventHandler<ElementEventArgs> handler = (sender, e) =>
          obs.OnNext(e);

        _data.ChildRemoved += handler;
        return Disposable.Create(() => { _data.ChildRemoved -= handler; });
      });
       
    public IObservable<ElementEventArgs> DescendantAdded =>
      Observable.Create<ElementEventArgs>(obs =>
      {
        EventHandler<ElementEventArgs> handler = (sender, e) =>
          obs.OnNext(e);

        _data.DescendantAdded += handler;
        return Disposable.Create(() => { _data.DescendantAdded -= handler; });
      });
       
    public IObservable<ElementEventArgs> DescendantRemoved =>
      Observable.Create<ElementEventArgs>(obs =>
      {
        EventHandler<ElementEventArgs> handler = (sender, e) =>
          obs.OnNext(e);

        _data.DescendantRemoved += handler;
        return Disposable.Create(() => { _data.DescendantRemoved -= handler; });
      });
       
    public IObservable<EventArgs> PlatformSet =>
      Observable.Create<EventArgs>(obs =>
      {
        EventHandler handler = (sender, e) =>
          obs.OnNext(e);

        _data.PlatformSet += handler;
        return Disposable.Create(() => { _data.PlatformSet -= handler; });
      });
       
    /// <summary>
    /// Uses the plain EventHandler signature, so subscribers receive the event's EventArgs value
    /// and no reordering detail.
    /// </summary>
    public IObservable<EventArgs> ChildrenReordered =>
      Observable.Create<EventArgs>(obs =>
      {
        EventHandler handler = (sender, e) =>
          obs.OnNext(e);

        _data.ChildrenReordered += handler;
        return Disposable.Create(() => { _data.ChildrenReordered -= handler; });
      });
       
    /// <summary>
    /// `Focused` and `Unfocused` share the FocusEventArgs type. Telling them apart depends on which
    /// property was subscribed, not on the payload.
    /// </summary>
    public IObservable<FocusEventArgs> Focused =>
      Observable.Create<FocusEventArgs>(obs =>
      {
        EventHandler<FocusEventArgs> handler = (sender, e) =>
          obs.OnNext(e);

        _data.Focused += handler;
        return Disposable.Create(() => { _data.Focused -= handler; });
      });
       
    public IObservable<EventArgs> MeasureInvalidated =>
      Observable.Create<EventArgs>(obs =>
      {
        EventHandler handler = (sender, e) =>
          obs.OnNext(e);

        _data.MeasureInvalidated += handler;
        return Disposable.Create(() => { _data.MeasureInvalidated -= handler; });
      });
       
    public IObservable<EventArgs> SizeChanged =>
      Observable.Create<EventArgs>(obs =>
      {
        EventHandler handler = (sender, e) =>
          obs.OnNext(e);

        _data.SizeChanged += handler;
        return Disposable.Create(() => { _data.SizeChanged -= handler; });
      });
       
    public IObservable<FocusEventArgs> Unfocused =>
      Observable.Create<FocusEventArgs>(obs =>
      {
        EventHandler<FocusEventArgs> handler = (sender, e) =>
          obs.OnNext(e);

        _data.Unfocused += handler;
        return Disposable.Create(() => { _data.Unfocused -= handler; });
      });
       
    /// <summary>
    /// The payload is the generic EventArg wrapper from the Xamarin.Forms Internals namespace,
    /// forwarded unchanged.
    /// </summary>
    public IObservable<Xamarin.Forms.Internals.EventArg<VisualElement>> BatchCommitted =>
      Observable.Create<Xamarin.Forms.Internals.EventArg<VisualElement>>(obs =>
      {
        EventHandler<Xamarin.Forms.Internals.EventArg<VisualElement>> handler = (sender, e) =>
          obs.OnNext(e);

        _data.BatchCommitted += handler;
        return Disposable.Create(() => { _data.BatchCommitted -= handler; });
      });
       
    /// <summary>
    /// Subscribers receive the FocusRequestArgs instance the view raised and forward it unchanged.
    /// </summary>
    public IObservable<VisualElement.FocusRequestArgs> FocusChangeRequested =>
      Observable.Create<VisualElement.FocusRequestArgs>(obs =>
      {
        EventHandler<VisualElement.FocusRequestArgs> handler = (sender, e) =>
          obs.OnNext(e);

        _data.FocusChangeRequested += handler;
        return Disposable.Create(() => { _data.FocusChangeRequested -= handler; });
      });
       
    /// <summary>
    /// The last ContentView event. Like all the others, its sequence ends only when the
    /// subscription is disposed.
    /// </summary>
    public IObservable<EventArgs> LayoutChanged =>
      Observable.Create<EventArgs>(obs =>
      {
        EventHandler handler = (sender, e) =>
          obs.OnNext(e);

        _data.LayoutChanged += handler;
        return Disposable.Create(() => { _data.LayoutChanged -= handler; });
      });
       
  }

  /// <summary>
  /// Same pattern as the ContentView wrapper, but limited to element-level events plus `Tapped`. A
  /// gesture recognizer has no size, focus or layout events to expose.
  /// </summary>
  internal class RxTapGestureRecognizerEvents
  {
    /// <summary>
    /// The recognizer whose events every observable below attaches to. It is fixed for the
    /// wrapper's lifetime because the field is readonly.
    /// </summary>
    readonly TapGestureRecognizer _data;

    public RxTapGestureRecognizerEvents(TapGestureRecognizer data)
    {
      _data = data;
    }

    /// <summary>
    /// Each read yields a new sequence, so holding one observable and subscribing twice attaches
    /// two PropertyChanged handlers to the recognizer.
    /// </summary>
    public IObservable<PropertyChangedEventArgs> PropertyChanged =>
      Observable.Create<PropertyChangedEventArgs>(obs =>
      {
        PropertyChangedEventHandler handler = (sender, e) =>
          obs.OnNext(e);

        _data.PropertyChanged += handler;
        return Disposable.Create(() => { _data.PropertyChanged -= handler; });
      });
       
    public IObservable<PropertyChangingEventArgs> PropertyChanging =>
      Observable.Create<PropertyChangingEventArgs>(obs =>
      {
        PropertyChangingEventHandler handler = (sender, e) =>
          obs.OnNext(e);

        _data.PropertyChanging += handler;
        return Disposable.Create(() => { _data.PropertyChanging -= handler; });
      });
       
    public IObservable<EventArgs> BindingContextChanged =>
      Observable.Create<EventArgs>(obs =>
      {
        EventHandler handler = (sender, e) =>
          obs.OnNext(e);

        _data.BindingContextChanged += handler;
        return Disposable.Create(() => { _data.BindingContextChanged -= handler; });
      });
       
    public IObservable<ElementEventArgs> ChildAdded =>
      Observable.Create<ElementEventArgs>(obs =>
      {
        EventHandler<ElementEventArgs> handler = (sender, e) =>
          obs.OnNext(e);

        _data.ChildAdded += handler;
        return Disposable.Create(() => { _data.ChildAdded -= handler; });
      });
       
    public IObservable<ElementEventArgs> ChildRemoved =>
      Observable.Create<ElementEventArgs>(obs =>
      {
        EventHandler<ElementEventArgs> handler = (sender, e) =>
          obs.OnNext(e);

        _data.ChildRemoved += handler;
        return Disposable.Create(() => { _data.ChildRemoved -= handler; });
      });
       
    public IObservable<ElementEventArgs> DescendantAdded =>
      Observable.Create<ElementEventArgs>(obs =>
      {
        EventHandler<ElementEventArgs> handler = (sender, e) =>
          obs.OnNext(e);

        _data.DescendantAdded += handler;
        return Disposable.Create(() => { _data.DescendantAdded -= handler; });
      });
       
    public IObservable<ElementEventArgs> DescendantRemoved =>
      Observable.Create<ElementEventArgs>(obs =>
      {
        EventHandler<ElementEventArgs> handler = (sender, e) =>
          obs.OnNext(e);

        _data.DescendantRemoved += handler;
        return Disposable.Create(() => { _data.DescendantRemoved -= handler; });
      });
       
    public IObservable<EventArgs> PlatformSet =>
      Observable.Create<EventArgs>(obs =>
      {
        EventHandler handler = (sender, e) =>
          obs.OnNext(e);

        _data.PlatformSet += handler;
        return Disposable.Create(() => { _data.PlatformSet -= handler; });
      });
       
    /// <summary>
    /// Emits once per tap reported by the recognizer. The sender is discarded, so subscribers that
    /// need the tapped view must capture it themselves.
    /// </summary>
    public IObservable<EventArgs> Tapped =>
      Observable.Create<EventArgs>(obs =>
      {
        EventHandler handler = (sender, e) =>
          obs.OnNext(e);

        _data.Tapped += handler;
        // Removing the handler from the recognizer on dispose releases the recognizer's reference
        // to this subscription's observer.
        return Disposable.Create(() => { _data.Tapped -= handler; });
      });
       
  }
}
