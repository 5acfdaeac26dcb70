// Stand-in for DryIoc (the IoC container): the registration and resolution extension methods, written from the
// app's callers (CompositionRoot.cs, IoC/TrackedTransient.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace DryIoc
{
    public static class Registrator
    {
        /// <summary>Registers the concrete type as itself; created through its constructor.</summary>
        public static void Register<TImplementation>(this IRegistrator registrator, IReuse reuse = null,
            Made made = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null) =>
            Register<TImplementation, TImplementation>(registrator, reuse, made, setup, ifAlreadyRegistered);

        /// <summary>Registers the implementation for the service; created through its constructor.</summary>
        public static void Register<TService, TImplementation>(this IRegistrator registrator, IReuse reuse = null,
            Made made = null, Setup setup = null, IfAlreadyRegistered? ifAlreadyRegistered = null)
            where TImplementation : TService
        {
            var implementationType = typeof(TImplementation);
            if (implementationType.IsAbstract || implementationType.IsInterface || implementationType.ContainsGenericParameters)
                throw new ContainerException($"Cannot register {implementationType}: it is not a concrete type.");
            var factory = new Factory(implementationType, reuse, setup, made);
            AsContainer(registrator).Registry.Add(typeof(TService), factory, null, ifAlreadyRegistered);
        }

        /// <summary>Registers a delegate that creates the service from the resolver context it is resolved in.</summary>
        public static void RegisterDelegate<TService>(this IRegistrator registrator,
            Func<IResolverContext, TService> factoryDelegate, IReuse reuse = null, Setup setup = null)
        {
            if (factoryDelegate == null)
                throw new ArgumentNullException(nameof(factoryDelegate));
            var factory = new Factory(typeof(TService), reuse, setup, null, context => factoryDelegate(context));
            AsContainer(registrator).Registry.Add(typeof(TService), factory, null, null);
        }

        /// <summary>Registers a delegate that creates the service.</summary>
        public static void RegisterDelegate<TService>(this IRegistrator registrator,
            Func<TService> factoryDelegate, IReuse reuse = null, Setup setup = null)
        {
            if (factoryDelegate == null)
                throw new ArgumentNullException(nameof(factoryDelegate));
            RegisterDelegate<TService>(registrator, _ => factoryDelegate(), reuse, setup);
        }

        /// <summary>
        /// Exposes the single default registration of <typeparamref name="TRegisteredService"/> (looked up now) as
        /// <typeparamref name="TService"/> too: both share its factory, so its reuse and its instance.
        /// </summary>
        public static void RegisterMapping<TService, TRegisteredService>(this IRegistrator registrator,
            IfAlreadyRegistered? ifAlreadyRegistered = null)
        {
            var container = AsContainer(registrator);
            var targets = container.Registry.Get(typeof(TRegisteredService)).Where(r => r.Key == null).ToArray();
            if (targets.Length != 1)
                throw new ContainerException(
                    $"Cannot map {typeof(TService)} to {typeof(TRegisteredService)}: expected one registration of " +
                    $"{typeof(TRegisteredService)}, found {targets.Length}.");
            container.Registry.Add(typeof(TService), targets[0].Factory, null, ifAlreadyRegistered);
        }

        /// <summary>Registers an existing instance; the container does not dispose it.</summary>
        public static void RegisterInstance<TService>(this IRegistrator registrator, TService instance)
        {
            var factory = new Factory(instance?.GetType() ?? typeof(TService), Reuse.Singleton,
                Setup.With(preventDisposal: true), null, hasInstance: true, instance: instance);
            AsContainer(registrator).Registry.Add(typeof(TService), factory, null, null);
        }

        /// <summary>Runs the action on every new instance that is a <typeparamref name="TTarget"/>, right after it is created.</summary>
        public static void RegisterInitializer<TTarget>(this IRegistrator registrator,
            Action<TTarget, IResolverContext> initialize)
        {
            if (initialize == null)
                throw new ArgumentNullException(nameof(initialize));
            AsContainer(registrator).Registry.AddInitializer(typeof(TTarget),
                (instance, context) => initialize((TTarget)instance, context));
        }

        /// <summary>The factories registered for the service (all keys when the key is null), in registration order.</summary>
        public static Factory[] GetRegisteredFactories(this IContainer container, Type serviceType, object serviceKey,
            FactoryType factoryType) =>
            AsContainer(container).Registry.Get(serviceType)
                .Where(r => serviceKey == null || Equals(r.Key, serviceKey))
                .Select(r => r.Factory)
                .ToArray();

        /// <summary>Every registration: one entry per service type and factory (a mapping is an entry of its own).</summary>
        public static IEnumerable<ServiceRegistrationInfo> GetServiceRegistrations(this IContainer container) =>
            AsContainer(container).Registry.All().Select(r => new ServiceRegistrationInfo(r.ServiceType, r.Key, r.Factory));

        internal static Container AsContainer(object registratorOrContext) =>
            registratorOrContext as Container ?? throw new ArgumentException(
                "Expected the container or a resolver context opened from it.", nameof(registratorOrContext));
    }

    public static class ResolverContext
    {
        /// <summary>Resolves the service; throws when it cannot.</summary>
        public static TService Resolve<TService>(this IResolverContext context) =>
            (TService)Registrator.AsContainer(context).Resolve(typeof(TService), null, IfUnresolved.Throw);

        /// <summary>
        /// Opens a scope, child of the current one, and returns a resolver context in which it is current.
        /// With trackInParent the current scope disposes the new one when it is disposed itself.
        /// </summary>
        public static IResolverContext OpenScope(this IResolverContext context, object name = null,
            bool trackInParent = false) =>
            Registrator.AsContainer(context).OpenScope(name, trackInParent);

        /// <summary>
        /// Gives the instance to the current scope (the singleton scope when none is open): resolutions in that scope
        /// and its child scopes return it for <typeparamref name="TService"/> and inject it into constructors.
        /// </summary>
        public static void Use<TService>(this IResolverContext context, TService instance) =>
            Registrator.AsContainer(context).Use(typeof(TService), instance);

        public static IScope GetCurrentScope(this IResolverContext context, bool throwIfNotFound) =>
            context.CurrentScope ?? (throwIfNotFound
                ? throw new ContainerException("No current scope is open.")
                : (IScope)null);
    }
}
