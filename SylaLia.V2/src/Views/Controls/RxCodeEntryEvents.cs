/*
 * Turns each event of a CodeEntry into an IObservable sequence, so callers can filter and combine
 * them with Rx operators instead of attaching handlers by hand. Every property follows the same
 * pattern. Reading the property builds a fresh Observable.Create sequence that does nothing until
 * subscribed. Subscribing attaches a handler to the matching event on the shared _data control,
 * and disposing the subscription detaches that same handler. Each event's arguments are passed
 * through unchanged as OnNext values. No sequence ever completes or faults on its own, so disposal
 * is the only way to end one.
 */
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms;
using System.Reactive.Concurrency;
using Xamarin.Forms.Internals;
namespace SylaLia.V2.Views.Controls
{
    /// <summary>
    /// Holds no state besides the wrapped control, so instances are cheap and a property can be
    /// read any number of times. Each read returns an independent sequence.
    /// </summary>
    internal class RxCodeEntryEvents
    {
        /// <summary>
        /// The control whose events every sequence below attaches to. While a subscription is live,
        /// the event's handler list references the closure, and the closure references the
        /// observer.
        /// </summary>
        private readonly CodeEntry _data;
        /// <summary>
        /// No null check is made here. A null control only fails once something subscribes and the
        /// += on _data runs.
        /// </summary>
        public RxCodeEntryEvents(CodeEntry data)
        {
            _data = data;
        }
        public IObservable<PropertyChangedEventArgs> PropertyChanged
        {
            get
            {
                // The delegate runs once per Subscribe call. Two subscribers therefore attach two
                // separate handlers, and the event then calls each of them.
                return Observable.Create(delegate(IObserver<PropertyChangedEventArgs> obs)
                {
                    // The handler is attached before the disposable is returned, so no event
                    // raised after Subscribe returns is missed.
                    _data.PropertyChanged += OnPropertyChanged;
                    // The -= builds a delegate from the same local function over the same closure.
                    // Delegates compare equal by method and target, so this removes exactly the
                    // handler added for this subscription and leaves other subscribers attached.
                    return Disposable.Create(delegate
                    {
                        _data.PropertyChanged -= OnPropertyChanged;
                    });

                    // Only the event arguments are forwarded and the sender is dropped. OnNext
                    // runs synchronously on whatever thread raised the event, because no scheduler
                    // is applied here.
                    void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
                    {
                        obs.OnNext(e);
                    }
                });
            }
        }
        /// <summary>
        /// The Xamarin.Forms name is written out in full because System.ComponentModel is also
        /// imported and defines a PropertyChangingEventArgs type of its own. The bare name would be
        /// ambiguous.
        /// </summary>
        public IObservable<Xamarin.Forms.PropertyChangingEventArgs> PropertyChanging
        {
            get
            {
                return Observable.Create(delegate(IObserver<Xamarin.Forms.PropertyChangingEventArgs> obs)
                {
                    _data.PropertyChanging += OnPropertyChanging;
                    return Disposable.Create(delegate
                    {
                        _data.PropertyChanging -= OnPropertyChanging;
                    });

                    void OnPropertyChanging(object sender, Xamarin.Forms.PropertyChangingEventArgs e)
                    {
                        obs.OnNext(e);
                    }
                });
            }
        }
        /// <summary>
        /// Emits when the control's binding context is replaced. The plain EventArgs carries no old
        /// or new context, so subscribers must read the new one from the control itself.
        /// </summary>
        public IObservable<EventArgs> BindingContextChanged
        {
            get
            {
                return Observable.Create(delegate(IObserver<EventArgs> obs)
                {
                    _data.BindingContextChanged += OnBindingContextChanged;
                    return Disposable.Create(delegate
                    {
                        _data.BindingContextChanged -= OnBindingContextChanged;
                    });

                    void OnBindingContextChanged(object sender, EventArgs e)
                    {
                        obs.OnNext(e);
                    }
                });
            }
        }
        /// <summary>
        /// Emits once for each direct child added. ChildRemoved below uses the same argument type,
        /// so the two can be merged into a single stream of ElementEventArgs.
        /// </summary>
        public IObservable<ElementEventArgs> ChildAdded
        {
            get
            {
                return Observable.Create(delegate(IObserver<ElementEventArgs> obs)
                {
                    _data.ChildAdded += OnChildAdded;
                    return Disposable.Create(delegate
                    {
                        _data.ChildAdded -= OnChildAdded;
                    });

                    void OnChildAdded(object sender, ElementEventArgs e)
                    {
                        obs.OnNext(e);
                    }
                });
            }
        }
        public IObservable<ElementEventArgs> ChildRemoved
        {
            get
            {
                return Observable.Create(delegate(IObserver<ElementEventArgs> obs)
                {
                    _data.ChildRemoved += OnChildRemoved;
                    return Disposable.Create(delegate
                    {
                        _data.ChildRemoved -= OnChildRemoved;
                    });

                    void OnChildRemoved(object sender, ElementEventArgs e)
                    {
                        obs.OnNext(e);
                    }
                });
            }
        }
        /// <summary>
        /// Unlike ChildAdded, this fires for elements added anywhere beneath the control, not only
        /// for its direct children.
        /// </summary>
        public IObservable<ElementEventArgs> DescendantAdded
        {
            get
            {
                return Observable.Create(delegate(IObserver<ElementEventArgs> obs)
                {
                    _data.DescendantAdded += OnDescendantAdded;
                    return Disposable.Create(delegate
                    {
                        _data.DescendantAdded -= OnDescendantAdded;
                    });

                    void OnDescendantAdded(object sender, ElementEventArgs e)
                    {
                        obs.OnNext(e);
                    }
                });
            }
        }
        public IObservable<ElementEventArgs> DescendantRemoved
        {
            get
            {
                return Observable.Create(delegate(IObserver<ElementEventArgs> obs)
                {
                    _data.DescendantRemoved += OnDescendantRemoved;
                    return Disposable.Create(delegate
                    {
                        _data.DescendantRemoved -= OnDescendantRemoved;
                    });

                    void OnDescendantRemoved(object sender, ElementEventArgs e)
                    {
                        obs.OnNext(e);
                    }
                });
            }
        }
        /// <summary>
        /// Emits with plain EventArgs, so subscribers get the signal only, with no payload.
        /// </summary>
        public IObservable<EventArgs> PlatformSet
        {
            get
            {
                return Observable.Create(delegate(IObserver<EventArgs> obs)
                {
                    _data.PlatformSet += OnPlatformSet;
                    return Disposable.Create(delegate
                    {
                        _data.PlatformSet -= OnPlatformSet;
                    });

                    void OnPlatformSet(object sender, EventArgs e)
                    {
                        obs.OnNext(e);
                    }
                });
            }
        }
        public IObservable<EventArgs> ChildrenReordered
        {
            get
            {
                return Observable.Create(delegate(IObserver<EventArgs> obs)
                {
                    _data.ChildrenReordered += OnChildrenReordered;
                    return Disposable.Create(delegate
                    {
                        _data.ChildrenReordered -= OnChildrenReordered;
                    });

                    void OnChildrenReordered(object sender, EventArgs e)
                    {
                        obs.OnNext(e);
                    }
                });
            }
        }
        /// <summary>
        /// Focus gain and focus loss are two separate sequences. A subscriber that tracks focus
        /// state has to merge this one with Unfocused and tell them apart through the
        /// FocusEventArgs.
        /// </summary>
        public IObservable<FocusEventArgs> Focused
        {
            get
            {
                return Observable.Create(delegate(IObserver<FocusEventArgs> obs)
                {
                    _data.Focused += OnFocused;
                    return Disposable.Create(delegate
                    {
                        _data.Focused -= OnFocused;
                    });

                    void OnFocused(object sender, FocusEventArgs e)
                    {
                        obs.OnNext(e);
                    }
                });
            }
        }
        /// <summary>
        /// Emits whenever the control's measure is invalidated. It can fire many times during
        /// layout, so subscribers doing heavy work may want to throttle it.
        /// </summary>
        public IObservable<EventArgs> MeasureInvalidated
        {
            get
            {
                return Observable.Create(delegate(IObserver<EventArgs> obs)
                {
                    _data.MeasureInvalidated += OnMeasureInvalidated;
                    return Disposable.Create(delegate
                    {
                        _data.MeasureInvalidated -= OnMeasureInvalidated;
                    });

                    void OnMeasureInvalidated(object sender, EventArgs e)
                    {
                        obs.OnNext(e);
                    }
                });
            }
        }
        public IObservable<EventArgs> SizeChanged
        {
            get
            {
                return Observable.Create(delegate(IObserver<EventArgs> obs)
                {
                    _data.SizeChanged += OnSizeChanged;
                    return Disposable.Create(delegate
                    {
                        _data.SizeChanged -= OnSizeChanged;
                    });

                    void OnSizeChanged(object sender, EventArgs e)
                    {
                        obs.OnNext(e);
                    }
                });
            }
        }
        /// <summary>
        /// Counterpart of Focused, built on the same FocusEventArgs type.
        /// </summary>
        public IObservable<FocusEventArgs> Unfocused
        {
            get
            {
                return Observable.Create(delegate(IObserver<FocusEventArgs> obs)
                {
                    _data.Unfocused += OnUnfocused;
                    return Disposable.Create(delegate
                    {
                        _data.Unfocused -= OnUnfocused;
                    });

                    void OnUnfocused(object sender, FocusEventArgs e)
                    {
                        obs.OnNext(e);
                    }
                });
            }
        }
        /// <summary>
        /// EventArg&lt;VisualElement&gt; is defined in Xamarin.Forms.Internals, which is why that
        /// namespace is imported. The payload is forwarded as raised.
        /// </summary>
        public IObservable<EventArg<VisualElement>> BatchCommitted
        {
            get
            {
                return Observable.Create(delegate(IObserver<EventArg<VisualElement>> obs)
                {
                    _data.BatchCommitted += OnBatchCommitted;
                    return Disposable.Create(delegate
                    {
                        _data.BatchCommitted -= OnBatchCommitted;
                    });

                    void OnBatchCommitted(object sender, EventArg<VisualElement> e)
                    {
                        obs.OnNext(e);
                    }
                });
            }
        }
        /// <summary>
        /// FocusRequestArgs is a type nested in VisualElement, so it must be qualified with the
        /// outer type's name.
        /// </summary>
        public IObservable<VisualElement.FocusRequestArgs> FocusChangeRequested
        {
            get
            {
                return Observable.Create(delegate(IObserver<VisualElement.FocusRequestArgs> obs)
                {
                    _data.FocusChangeRequested += OnFocusChangeRequested;
                    return Disposable.Create(delegate
                    {
                        _data.FocusChangeRequested -= OnFocusChangeRequested;
                    });

                    void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
                    {
                        obs.OnNext(e);
                    }
                });
            }
        }
        /// <summary>
        /// Each OnNext carries the old and new text of one change. For example, typing a third
        /// digit after "12" would carry "12" as the old text and "123" as the new text.
        /// </summary>
        public IObservable<TextChangedEventArgs> TextChanged
        {
            get
            {
                return Observable.Create(delegate(IObserver<TextChangedEventArgs> obs)
                {
                    _data.TextChanged += OnTextChanged;
                    return Disposable.Create(delegate
                    {
                        _data.TextChanged -= OnTextChanged;
                    });

                    void OnTextChanged(object sender, TextChangedEventArgs e)
                    {
                        obs.OnNext(e);
                    }
                });
            }
        }
        /// <summary>
        /// This is the control's Completed event, not the end of the sequence. Each raise arrives
        /// as OnNext, and the observer's OnCompleted is never called.
        /// </summary>
        public IObservable<EventArgs> Completed
        {
            get
            {
                return Observable.Create(delegate(IObserver<EventArgs> obs)
                {
                    _data.Completed += OnCompleted;
                    return Disposable.Create(delegate
                    {
                        _data.Completed -= OnCompleted;
                    });

                    void OnCompleted(object sender, EventArgs e)
                    {
                        obs.OnNext(e);
                    }
                });
            }
        }
    }
}
