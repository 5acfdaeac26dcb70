/*
 * Turns each event of one FabItemBase instance into a Reactive Extensions observable, so callers
 * can compose them with Rx operators instead of attaching handlers by hand. Every property getter
 * builds a new cold observable with Observable.Create: nothing is attached to the item until
 * Subscribe is called. Each subscription then attaches its own handler, which forwards the event
 * args to OnNext, and disposing the subscription detaches that handler. The sender argument is
 * dropped, and no sequence ever completes or errors, so subscribers end a sequence by disposing
 * it.
 */
using ReactiveUI;
using System;

namespace SylaLia.V2.Views.Fabs
{
     /// <summary>
     /// Holds nothing but the wrapped item and has no state of its own. Any number of subscriptions
     /// can be open at once without affecting each other.
     /// </summary>
     internal class RxFabItemBaseEvents
    {
         
         /// <summary>
         /// The item whose events are exposed. It is set once in the constructor and read only when
         /// a subscription attaches or detaches a handler.
         /// </summary>
         readonly FabItemBase _data;
         /// <summary>
         /// No null check is made, so a null item is accepted here and only faults when one of the
         /// observables is subscribed.
         /// </summary>
         public RxFabItemBaseEvents(FabItemBase data)
         {
             
             this._data = data;
         }
      
         /// <summary>
         /// Emits the args of each property change after the new value is stored. The args carry
         /// only the property name, so read the current value from the item itself.
         /// </summary>
         public IObservable<System.ComponentModel.PropertyChangedEventArgs> PropertyChanged
         {
             get
             {
                 // A new observable is built on every read of this getter, so two reads give two
                 // independent sequences.
                 return System.Reactive.Linq.Observable.Create(
                     (System.IObserver<System.ComponentModel.PropertyChangedEventArgs> obs) => 
                     {
                         
                         // The handler is created per subscription, inside the subscribe lambda.
                         // The matching removal below therefore detaches exactly this delegate and
                         // leaves other subscribers' handlers attached.
                         System.ComponentModel.PropertyChangedEventHandler handler = delegate(
                             object sender, System.ComponentModel.PropertyChangedEventArgs e) 
                         { 
                             // OnNext runs synchronously on the thread that raises the event, so a
                             // slow subscriber delays the code that raised it.
                             obs.OnNext(e); 
                         };
                        _data.PropertyChanged += handler;
                         // Disposing the subscription removes the handler. A subscription that is
                         // never disposed keeps the handler, and through it the observer,
                         // reachable from the item.
                         return System.Reactive.Disposables.Disposable.Create(
                             () => _data.PropertyChanged -= handler);
                     });
             }
         }
         /// <summary>
         /// Same pattern for a change that is about to happen: it fires before the value is
         /// replaced, so reading the property inside a subscriber still gives the old value. It
         /// uses the Xamarin.Forms handler type rather than the System.ComponentModel one because
         /// that is the type of the item's event.
         /// </summary>
         public IObservable<Xamarin.Forms.PropertyChangingEventArgs> PropertyChanging
         {
             get
             {
                 return System.Reactive.Linq.Observable.Create(
                     (System.IObserver<Xamarin.Forms.PropertyChangingEventArgs> obs) => 
                     {
                         
                         Xamarin.Forms.PropertyChangingEventHandler handler = delegate(
                             object sender, Xamarin.Forms.PropertyChangingEventArgs e) 
                         { 
                             obs.OnNext(e); 
                         };
                        _data.PropertyChanging += handler;
                         return System.Reactive.Disposables.Disposable.Create(
                             () => _data.PropertyChanging -= handler);
                     });
             }
         }
         /// <summary>
         /// Fires when the item's binding context is replaced. The args are plain EventArgs, so
         /// subscribers read the new context from the item.
         /// </summary>
         public IObservable<System.EventArgs> BindingContextChanged
         {
             get
             {
                 return System.Reactive.Linq.Observable.Create(
                     (System.IObserver<System.EventArgs> obs) => 
                     {
                         
                         // Wrapping the anonymous method in an EventHandler adds the same handler
                         // a direct assignment would. The later removal still matches because it
                         // uses this same instance.
                         var handler = new System.EventHandler (
                             delegate(object sender, System.EventArgs e) 
                         { 
                             obs.OnNext(e); 
                         });
                        _data.BindingContextChanged += handler;
                         return System.Reactive.Disposables.Disposable.Create(
                             () => _data.BindingContextChanged -= handler);
                     });
             }
         }
         /// <summary>
         /// Reports elements added as direct children of the item; the ElementEventArgs carry the
         /// added element.
         /// </summary>
         public IObservable<Xamarin.Forms.ElementEventArgs> ChildAdded
         {
             get
             {
                 return System.Reactive.Linq.Observable.Create(
                     (System.IObserver<Xamarin.Forms.ElementEventArgs> obs) => 
                     {
                         
                         var handler = new System.EventHandler<Xamarin.Forms.ElementEventArgs> (
                             delegate(object sender, Xamarin.Forms.ElementEventArgs e) 
                         { 
                             obs.OnNext(e); 
                         });
                        _data.ChildAdded += handler;
                         return System.Reactive.Disposables.Disposable.Create(
                             () => _data.ChildAdded -= handler);
                     });
             }
         }
         /// <summary>
         /// Counterpart of ChildAdded for direct children removed from the item.
         /// </summary>
         public IObservable<Xamarin.Forms.ElementEventArgs> ChildRemoved
         {
             get
             {
                 return System.Reactive.Linq.Observable.Create(
                     (System.IObserver<Xamarin.Forms.ElementEventArgs> obs) => 
                     {
                         
                         var handler = new System.EventHandler<Xamarin.Forms.ElementEventArgs> (
                             delegate(object sender, Xamarin.Forms.ElementEventArgs e) 
                         { 
                             obs.OnNext(e); 
                         });
                        _data.ChildRemoved += handler;
                         return System.Reactive.Disposables.Disposable.Create(
                             () => _data.ChildRemoved -= handler);
                     });
             }
         }
         /// <summary>
         /// Unlike ChildAdded, this reports elements added anywhere below the item in the element
         /// tree, not only direct children.
         /// </summary>
         public IObservable<Xamarin.Forms.ElementEventArgs> DescendantAdded
         {
             get
             {
                 return System.Reactive.Linq.Observable.Create(
                     (System.IObserver<Xamarin.Forms.ElementEventArgs> obs) => 
                     {
                         
                         var handler = new System.EventHandler<Xamarin.Forms.ElementEventArgs> (
                             delegate(object sender, Xamarin.Forms.ElementEventArgs e) 
                         { 
                             obs.OnNext(e); 
                         });
                        _data.DescendantAdded += handler;
                         return System.Reactive.Disposables.Disposable.Create(
                             () => _data.DescendantAdded -= handler);
                     });
             }
         }
         /// <summary>
         /// Mirrors DescendantAdded for elements removed anywhere below the item.
         /// </summary>
         public IObservable<Xamarin.Forms.ElementEventArgs> DescendantRemoved
         {
             get
             {
                 return System.Reactive.Linq.Observable.Create(
                     (System.IObserver<Xamarin.Forms.ElementEventArgs> obs) => 
                     {
                         
                         var handler = new System.EventHandler<Xamarin.Forms.ElementEventArgs> (
                             delegate(object sender, Xamarin.Forms.ElementEventArgs e) 
                         { 
                             obs.OnNext(e); 
                         });
                        _data.DescendantRemoved += handler;
                         return System.Reactive.Disposables.Disposable.Create(
                             () => _data.DescendantRemoved -= handler);
                     });
             }
         }
         /// <summary>
         /// Forwards the item's PlatformSet event. Like the other EventArgs-based sequences here,
         /// each value is only a signal and carries no data.
         /// </summary>
         public IObservable<System.EventArgs> PlatformSet
         {
             get
             {
                 return System.Reactive.Linq.Observable.Create(
                     (System.IObserver<System.EventArgs> obs) => 
                     {
                         
                         var handler = new System.EventHandler (
                             delegate(object sender, System.EventArgs e) 
                         { 
                             obs.OnNext(e); 
                         });
                        _data.PlatformSet += handler;
                         return System.Reactive.Disposables.Disposable.Create(
                             () => _data.PlatformSet -= handler);
                     });
             }
         }
         /// <summary>
         /// Signals a reorder of the item's children. The args carry no order, so read it from the
         /// item.
         /// </summary>
         public IObservable<System.EventArgs> ChildrenReordered
         {
             get
             {
                 return System.Reactive.Linq.Observable.Create(
                     (System.IObserver<System.EventArgs> obs) => 
                     {
                         
                         var handler = new System.EventHandler (
                             delegate(object sender, System.EventArgs e) 
                         { 
                             obs.OnNext(e); 
                         });
                        _data.ChildrenReordered += handler;
                         return System.Reactive.Disposables.Disposable.Create(
                             () => _data.ChildrenReordered -= handler);
                     });
             }
         }
         /// <summary>
         /// Emits when the item gains focus. The FocusEventArgs give the element and whether it is
         /// now focused.
         /// </summary>
         public IObservable<Xamarin.Forms.FocusEventArgs> Focused
         {
             get
             {
                 return System.Reactive.Linq.Observable.Create(
                     (System.IObserver<Xamarin.Forms.FocusEventArgs> obs) => 
                     {
                         
                         var handler = new System.EventHandler<Xamarin.Forms.FocusEventArgs> (
                             delegate(object sender, Xamarin.Forms.FocusEventArgs e) 
                         { 
                             obs.OnNext(e); 
                         });
                        _data.Focused += handler;
                         return System.Reactive.Disposables.Disposable.Create(
                             () => _data.Focused -= handler);
                     });
             }
         }
         /// <summary>
         /// Signals that the item's measure was invalidated. The args give no size, so subscribers
         /// that need dimensions should read them from the item or use SizeChanged.
         /// </summary>
         public IObservable<System.EventArgs> MeasureInvalidated
         {
             get
             {
                 return System.Reactive.Linq.Observable.Create(
                     (System.IObserver<System.EventArgs> obs) => 
                     {
                         
                         var handler = new System.EventHandler (
                             delegate(object sender, System.EventArgs e) 
                         { 
                             obs.OnNext(e); 
                         });
                        _data.MeasureInvalidated += handler;
                         return System.Reactive.Disposables.Disposable.Create(
                             () => _data.MeasureInvalidated -= handler);
                     });
             }
         }
         /// <summary>
         /// Emits after the item's Width or Height changes. Read the new values from the item,
         /// because the args are empty.
         /// </summary>
         public IObservable<System.EventArgs> SizeChanged
         {
             get
             {
                 return System.Reactive.Linq.Observable.Create(
                     (System.IObserver<System.EventArgs> obs) => 
                     {
                         
                         var handler = new System.EventHandler (
                             delegate(object sender, System.EventArgs e) 
                         { 
                             obs.OnNext(e); 
                         });
                        _data.SizeChanged += handler;
                         return System.Reactive.Disposables.Disposable.Create(
                             () => _data.SizeChanged -= handler);
                     });
             }
         }
         /// <summary>
         /// Counterpart of Focused for losing focus.
         /// </summary>
         public IObservable<Xamarin.Forms.FocusEventArgs> Unfocused
         {
             get
             {
                 return System.Reactive.Linq.Observable.Create(
                     (System.IObserver<Xamarin.Forms.FocusEventArgs> obs) => 
                     {
                         
                         var handler = new System.EventHandler<Xamarin.Forms.FocusEventArgs> (
                             delegate(object sender, Xamarin.Forms.FocusEventArgs e) 
                         { 
                             obs.OnNext(e); 
                         });
                        _data.Unfocused += handler;
                         return System.Reactive.Disposables.Disposable.Create(
                             () => _data.Unfocused -= handler);
                     });
             }
         }
         /// <summary>
         /// Uses an args type from the Xamarin.Forms Internals namespace that wraps a
         /// VisualElement. The observable's type parameter must match that event type exactly for
         /// the handler to be accepted.
         /// </summary>
         public IObservable<Xamarin.Forms.Internals.EventArg<Xamarin.Forms.VisualElement>> BatchCommitted
         {
             get
             {
                 return System.Reactive.Linq.Observable.Create(
                     (System.IObserver<Xamarin.Forms.Internals.EventArg<Xamarin.Forms.VisualElement>> obs) => 
                     {
                         
                         var handler = new System.EventHandler<Xamarin.Forms.Internals.EventArg<Xamarin.Forms.VisualElement>> (
                             delegate(object sender, Xamarin.Forms.Internals.EventArg<Xamarin.Forms.VisualElement> e) 
                         { 
                             obs.OnNext(e); 
                         });
                        _data.BatchCommitted += handler;
                         return System.Reactive.Disposables.Disposable.Create(
                             () => _data.BatchCommitted -= handler);
                     });
             }
         }
         /// <summary>
         /// The FocusRequestArgs object is passed through by reference, so every subscriber
         /// receives the same instance the item raised, in subscription order within the same call.
         /// </summary>
         public IObservable<Xamarin.Forms.VisualElement.FocusRequestArgs> FocusChangeRequested
         {
             get
             {
                 return System.Reactive.Linq.Observable.Create(
                     (System.IObserver<Xamarin.Forms.VisualElement.FocusRequestArgs> obs) => 
                     {
                         
                         var handler = new System.EventHandler<Xamarin.Forms.VisualElement.FocusRequestArgs> (
                             delegate(object sender, Xamarin.Forms.VisualElement.FocusRequestArgs e) 
                         { 
                             obs.OnNext(e); 
                         });
                        _data.FocusChangeRequested += handler;
                         return System.Reactive.Disposables.Disposable.Create(
                             () => _data.FocusChangeRequested -= handler);
                     });
             }
         }
         /// <summary>
         /// Forwards the item's LayoutChanged event. As with every property here, the sequence
         /// stays open until its subscription is disposed.
         /// </summary>
         public IObservable<System.EventArgs> LayoutChanged
         {
             get
             {
                 return System.Reactive.Linq.Observable.Create(
                     (System.IObserver<System.EventArgs> obs) => 
                     {
                         
                         var handler = new System.EventHandler (
                             delegate(object sender, System.EventArgs e) 
                         { 
                             obs.OnNext(e); 
                         });
                        _data.LayoutChanged += handler;
                         return System.Reactive.Disposables.Disposable.Create(
                             () => _data.LayoutChanged -= handler);
                     });
             }
         }
    }
}
