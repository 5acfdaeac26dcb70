using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;

namespace System.Windows.Input {
   /// <summary>
   /// The <see cref="ICommand" /> events.
   /// </summary>
   internal class RxICommandEvents {
      /// <summary>
      /// The command is held for the lifetime of this wrapper, so a subscription keeps the command
      /// reachable until it is disposed.
      /// </summary>
      private readonly ICommand _data;
      
      /// <summary>
      /// Inits a new instance of the <see cref="RxICommandEvents" /> class.
      /// </summary>
      public RxICommandEvents(ICommand data) {
         _data = data;
      }
      
      /// <summary>
      /// Gets the CanExecuteChanged observable.
      /// </summary>
      /// <value>
      /// The CanExecuteChanged observable.
      /// </value>
      public IObservable<EventArgs> CanExecuteChanged => Observable.Create<EventArgs>(obs => {
         // Only the event args are forwarded and the sender is dropped, so subscribers cannot tell
         // which command raised the event.
         EventHandler canExecuteChanged = (sender, e) => obs.OnNext(e);
      
         _data.CanExecuteChanged += canExecuteChanged;
      
         // Removal needs this same delegate instance, so it is captured in the closure instead of
         // building a new lambda.
         return Disposable.Create(() => _data.CanExecuteChanged -= canExecuteChanged);
      });
   }
}
