/*
 * Gives a view model one CompositeDisposable, Lifetime, so everything subclasses add to it is
 * released together when Dispose runs.
 */
using System;
using System.Reactive.Disposables;

namespace SylaLia.V2.ViewModels
{
    public abstract class FactoryVm : BaseVm, IDisposable
    {
        protected readonly CompositeDisposable Lifetime = new CompositeDisposable();

        protected FactoryVm()
        {
            // Logs when Lifetime itself is disposed.
            Lifetime.Add(Disposable.Create(() => Logger.Information("Lifetime dispose invoked")));
        }

        public void Dispose()
        {
            Lifetime.Dispose();

            Logger.Information("disposed");
        }
    }
}
