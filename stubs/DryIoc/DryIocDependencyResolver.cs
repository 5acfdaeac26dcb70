// Stand-in for DryIoc (the IoC container): Splat.DryIoc's DryIocDependencyResolver, written from the app's caller
// (CompositionRoot.Init hands the container to Splat's Locator), so that Splat and ReactiveUI register into and
// resolve from the same container as the app. A Splat contract is the registration's service key.
using System;
using System.Collections.Generic;
using System.Linq;
using global::DryIoc;

namespace Splat.DryIoc
{
    public class DryIocDependencyResolver : IDependencyResolver
    {
        private readonly Container container;
        private readonly object sync = new object();
        private readonly List<Callback> callbacks = new List<Callback>();

        public DryIocDependencyResolver(IContainer container = null) =>
            this.container = container == null ? new Container() : Registrator.AsContainer(container);

        /// <summary>The latest registration for the service and contract, or null when there is none.</summary>
        public object GetService(Type serviceType, string contract = null)
        {
            serviceType ??= typeof(NullServiceType);
            var registration = Registrations(serviceType, contract).LastOrDefault();
            if (registration != null)
                return container.ResolveFactory(registration.Factory, serviceType, contract, IfUnresolved.Throw, null);
            // Nothing registered under the service itself: an instance given to Use, or a wrapper (Func, IEnumerable).
            return contract == null ? container.Resolve(serviceType, null, IfUnresolved.ReturnDefault) : null;
        }

        /// <summary>All registrations for the service and contract, in registration order.</summary>
        public IEnumerable<object> GetServices(Type serviceType, string contract = null)
        {
            serviceType ??= typeof(NullServiceType);
            return Registrations(serviceType, contract)
                .Select(r => container.ResolveFactory(r.Factory, serviceType, contract, IfUnresolved.Throw, null))
                .ToArray();
        }

        public bool HasRegistration(Type serviceType, string contract = null) =>
            Registrations(serviceType ?? typeof(NullServiceType), contract).Any();

        /// <summary>Adds the factory next to earlier ones. The container never disposes what it returns: Splat owns it.</summary>
        public void Register(Func<object> factory, Type serviceType, string contract = null)
        {
            if (factory == null)
                throw new ArgumentNullException(nameof(factory));
            serviceType ??= typeof(NullServiceType);
            var registration = new Factory(serviceType, Reuse.Transient, Setup.With(preventDisposal: true), null,
                _ => factory());
            container.Registry.Add(serviceType, registration, contract, IfAlreadyRegistered.AppendNotKeyed);

            Callback[] toNotify;
            lock (sync)
                toNotify = callbacks.Where(c => c.Matches(serviceType, contract)).ToArray();
            foreach (var callback in toNotify)
                callback.Notify();
        }

        public void UnregisterCurrent(Type serviceType, string contract = null)
        {
            serviceType ??= typeof(NullServiceType);
            var last = Registrations(serviceType, contract).LastOrDefault();
            if (last != null)
                container.Registry.Remove(serviceType, new[] { last });
        }

        public void UnregisterAll(Type serviceType, string contract = null)
        {
            serviceType ??= typeof(NullServiceType);
            container.Registry.Remove(serviceType, Registrations(serviceType, contract).ToArray());
        }

        /// <summary>
        /// Calls the callback once for each registration already there and once for each later one, until the
        /// returned object (also passed to the callback) is disposed.
        /// </summary>
        public IDisposable ServiceRegistrationCallback(Type serviceType, string contract, Action<IDisposable> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));
            serviceType ??= typeof(NullServiceType);
            var subscription = new Callback(this, serviceType, contract, callback);
            lock (sync)
                callbacks.Add(subscription);
            foreach (var _ in Registrations(serviceType, contract))
                if (!subscription.Notify())
                    break;
            return subscription;
        }

        public void Dispose() => container.Dispose();

        private IEnumerable<Registration> Registrations(Type serviceType, string contract) =>
            container.Registry.Get(serviceType).Where(r => Equals(r.Key, contract));

        private sealed class Callback : IDisposable
        {
            private readonly DryIocDependencyResolver owner;
            private readonly Type serviceType;
            private readonly string contract;
            private readonly Action<IDisposable> callback;
            private bool disposed;

            public Callback(DryIocDependencyResolver owner, Type serviceType, string contract, Action<IDisposable> callback)
            {
                this.owner = owner;
                this.serviceType = serviceType;
                this.contract = contract;
                this.callback = callback;
            }

            public bool Matches(Type type, string key) => type == serviceType && key == contract;

            /// <summary>Calls the callback; false once the subscription is disposed.</summary>
            public bool Notify()
            {
                if (disposed)
                    return false;
                callback(this);
                return !disposed;
            }

            public void Dispose()
            {
                disposed = true;
                lock (owner.sync)
                    owner.callbacks.Remove(this);
            }
        }
    }
}
