// Stand-in for DryIoc (the IoC container), written from the app's callers (CompositionRoot.cs,
// IoC/TrackedTransient.cs, ScopeLifetime.cs, ScopeDisposer.cs, ViewModels/SettingsVm.cs). A small reflection-based
// container: registrations, reuses, scopes, used instances and the IEnumerable/LazyEnumerable/Func wrappers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FastExpressionCompiler.LightExpression;

namespace DryIoc
{
    /// <summary>What resolves services, in a current scope (null outside any scope).</summary>
    public interface IResolverContext : IDisposable
    {
        IScope CurrentScope { get; }
    }

    /// <summary>What takes registrations (see the <see cref="Registrator"/> extensions).</summary>
    public interface IRegistrator
    {
    }

    public interface IContainer : IRegistrator, IResolverContext
    {
    }

    /// <summary>
    /// The container, and also each resolver context opened from it: all share one registry and one singleton
    /// scope, and each has its own current scope.
    /// </summary>
    public sealed class Container : IContainer
    {
        private const int MaxResolutionDepth = 256;

        [ThreadStatic] private static int resolutionDepth;

        private readonly Scope currentScope;
        private readonly bool ownsScope;

        public Container(Func<Rules, Rules> configure = null)
        {
            Registry = new Registry(configure?.Invoke(Rules.Default) ?? Rules.Default);
            SingletonScope = new Scope(null, null);
        }

        private Container(Container from, Scope scope, bool ownsScope)
        {
            Registry = from.Registry;
            SingletonScope = from.SingletonScope;
            currentScope = scope;
            this.ownsScope = ownsScope;
        }

        public IScope CurrentScope => currentScope;

        internal Scope Current => currentScope;
        internal Registry Registry { get; }
        internal Scope SingletonScope { get; }
        internal Rules Rules => Registry.Rules;

        /// <summary>The container disposes its singletons; a context from OpenScope disposes its scope.</summary>
        public void Dispose()
        {
            if (currentScope == null)
                SingletonScope.Dispose();
            else if (ownsScope)
                currentScope.Dispose();
        }

        public override string ToString() =>
            currentScope == null ? "container" : "container with scope " + currentScope;

        #region Scopes and used instances
        internal Container OpenScope(object name, bool trackInParent)
        {
            var scope = new Scope(currentScope, name);
            if (trackInParent)
                currentScope?.TrackChild(scope);
            return new Container(this, scope, true);
        }

        /// <summary>Keeps the instance in the current scope (the singleton scope when none is open).</summary>
        internal void Use(Type serviceType, object instance) =>
            (currentScope ?? SingletonScope).SetUsed(serviceType, instance);

        /// <summary>Used instances are seen from the scope they were given to and from all its child scopes.</summary>
        internal bool TryGetUsed(Type serviceType, out object instance)
        {
            for (var scope = currentScope; scope != null; scope = scope.Parent)
                if (scope.TryGetUsed(serviceType, out instance))
                    return true;
            return SingletonScope.TryGetUsed(serviceType, out instance);
        }
        #endregion

        #region Resolution
        /// <summary>
        /// Resolves in this order: an instance given to Use, the registration of the service (several default
        /// registrations resolve to the one with preferInSingleServiceResolve), then the wrappers IEnumerable&lt;T&gt;,
        /// LazyEnumerable&lt;T&gt; and Func&lt;…,T&gt;. So an explicitly registered Func type wins over the wrapper.
        /// </summary>
        internal object Resolve(Type serviceType, object serviceKey, IfUnresolved ifUnresolved, FuncArgument[] args = null)
        {
            if (serviceKey == null && TryGetUsed(serviceType, out var used))
                return used;

            var factory = GetSingleFactory(serviceType, serviceKey, ifUnresolved, args);
            if (factory != null)
                return ResolveFactory(factory, serviceType, serviceKey, ifUnresolved, args);

            if (serviceKey == null && Wrappers.TryResolve(this, serviceType, out var wrapper))
                return wrapper;

            if (ifUnresolved == IfUnresolved.ReturnDefault)
                return null;
            throw new ContainerException(
                $"Unable to resolve {serviceType}{(serviceKey == null ? "" : " with key " + serviceKey)}: " +
                $"it is not registered (current scope: {currentScope?.ToString() ?? "none"}).");
        }

        /// <summary>Every registration of the service, whatever its key, in registration order.</summary>
        internal object[] ResolveMany(Type serviceType)
        {
            var result = new List<object>();
            foreach (var registration in Registry.Get(serviceType))
                if (IsApplicable(registration, serviceType, IfUnresolved.Throw, null))
                    result.Add(ResolveFactory(registration.Factory, serviceType, registration.Key, IfUnresolved.Throw, null));
            return result.ToArray();
        }

        /// <summary>
        /// Builds the expression that creates the service, lets the registration's reuse wrap it (a custom reuse
        /// through its own Apply), and evaluates the tree with this context as the resolver context parameter.
        /// </summary>
        internal object ResolveFactory(Factory factory, Type serviceType, object serviceKey, IfUnresolved ifUnresolved,
            FuncArgument[] args)
        {
            if (factory.HasInstance)
                return factory.Instance;

            if (++resolutionDepth > MaxResolutionDepth)
            {
                resolutionDepth = 0;
                throw new ContainerException($"Recursive dependency detected while resolving {serviceType}.");
            }
            try
            {
                var request = new Request(this, serviceType, serviceKey, factory, ifUnresolved, args);
                var create = new ContainerExpression(factory.ImplementationType, _ => Create(request));
                var tree = (factory.Reuse ?? Reuse.Transient).Apply(request, create);
                return tree.Evaluate(new Dictionary<ParameterExpression, object>
                {
                    [FactoryDelegateCompiler.ResolverContextParamExpr] = this,
                });
            }
            finally
            {
                if (resolutionDepth > 0)
                    resolutionDepth--;
            }
        }

        private Factory GetSingleFactory(Type serviceType, object serviceKey, IfUnresolved ifUnresolved, FuncArgument[] args)
        {
            var matches = Registry.Get(serviceType)
                .Where(r => Equals(r.Key, serviceKey) && IsApplicable(r, serviceType, ifUnresolved, args))
                .ToArray();
            if (matches.Length == 0)
                return null;
            if (matches.Length == 1)
                return matches[0].Factory;

            var preferred = matches.Where(r => r.Factory.Setup.PreferInSingleServiceResolve).ToArray();
            if (preferred.Length == 1)
                return preferred[0].Factory;
            throw new ContainerException(
                $"Expecting a single registration of {serviceType} but found {matches.Length}: " +
                string.Join(", ", matches.Select(r => r.Factory.ImplementationType?.Name)) + ".");
        }

        private bool IsApplicable(Registration registration, Type serviceType, IfUnresolved ifUnresolved, FuncArgument[] args)
        {
            var condition = registration.Factory.Setup.Condition;
            return condition == null ||
                   condition(new Request(this, serviceType, registration.Key, registration.Factory, ifUnresolved, args));
        }

        /// <summary>Creates the instance, in a new resolution scope when the registration asks for one.</summary>
        private object Create(Request request)
        {
            var factory = request.Factory;
            var context = this;
            Scope resolutionScope = null;
            if (factory.Setup.OpenResolutionScope)
            {
                // Child of the current scope and tracked by it, so it is disposed with it at the latest; the
                // service owns it (through an IScopeDisposer resolved inside it).
                resolutionScope = new Scope(currentScope, new ResolutionScopeName(request.ServiceType, request.ServiceKey));
                currentScope?.TrackChild(resolutionScope);
                context = new Container(this, resolutionScope, true);
            }

            try
            {
                var instance = factory.Delegate != null
                    ? factory.Delegate(context)
                    : context.Construct(request);
                Registry.RunInitializers(instance, context);
                return instance;
            }
            catch
            {
                try { resolutionScope?.Dispose(); } catch { /* the creation error is the one to report */ }
                throw;
            }
        }

        /// <summary>
        /// Calls the chosen constructor. Func arguments go to the parameters of their type, in order (exact type
        /// first, then assignable), and take precedence; the other parameters are resolved in this context.
        /// </summary>
        private object Construct(Request request)
        {
            var type = request.Factory.ImplementationType;
            var select = request.Factory.Made?.FactoryMethod ?? FactoryMethod.ConstructorWithResolvableArguments;
            var constructor = select(request)?.Constructor
                              ?? throw new ContainerException($"No constructor selected for {type}.");

            var parameters = constructor.GetParameters();
            var values = new object[parameters.Length];
            var supplied = new bool[parameters.Length];
            if (request.Args != null)
            {
                for (var pass = 0; pass < 2; pass++)
                    for (var i = 0; i < parameters.Length; i++)
                    {
                        if (supplied[i])
                            continue;
                        var parameterType = parameters[i].ParameterType;
                        var arg = request.Args.FirstOrDefault(a => !a.Used &&
                            (pass == 0 ? a.Type == parameterType : parameterType.IsAssignableFrom(a.Type)));
                        if (arg == null)
                            continue;
                        arg.Used = true;
                        values[i] = arg.Value;
                        supplied[i] = true;
                    }
            }

            for (var i = 0; i < parameters.Length; i++)
                if (!supplied[i])
                    values[i] = ResolveParameter(parameters[i], type);

            return constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, values, null);
        }

        private object ResolveParameter(ParameterInfo parameter, Type ownerType)
        {
            var optional = parameter.HasDefaultValue;
            object value;
            try
            {
                value = Resolve(parameter.ParameterType, null, optional ? IfUnresolved.ReturnDefault : IfUnresolved.Throw);
            }
            catch (ContainerException ex)
            {
                throw new ContainerException(
                    $"Unable to resolve parameter '{parameter.Name}' of {ownerType}: {ex.Message}", ex);
            }

            if (value == null && optional)
                value = parameter.DefaultValue is DBNull || parameter.DefaultValue is System.Reflection.Missing
                    ? null
                    : parameter.DefaultValue;
            return value;
        }

        /// <summary>Whether a constructor parameter can be supplied; used to choose among constructors.</summary>
        internal bool CanSupply(ParameterInfo parameter, FuncArgument[] args) =>
            parameter.HasDefaultValue ||
            (args != null && args.Any(a => parameter.ParameterType.IsAssignableFrom(a.Type))) ||
            CanResolve(parameter.ParameterType);

        /// <summary>A used instance, a registration, or a wrapper of something resolvable.</summary>
        internal bool CanResolve(Type serviceType) =>
            TryGetUsed(serviceType, out _) ||
            Registry.Get(serviceType).Any(r => r.Key == null) ||
            Wrappers.CanResolve(this, serviceType);
        #endregion
    }

    internal sealed class Registration
    {
        public Registration(Type serviceType, Factory factory, object key)
        {
            ServiceType = serviceType;
            Factory = factory;
            Key = key;
        }

        public Type ServiceType { get; }
        public Factory Factory { get; }
        public object Key { get; }
    }

    /// <summary>The registrations, shared by the container and every context opened from it.</summary>
    internal sealed class Registry
    {
        private static readonly Registration[] None = new Registration[0];

        private readonly object sync = new object();
        private readonly Dictionary<Type, Registration[]> registrations = new Dictionary<Type, Registration[]>();
        private readonly List<Type> serviceTypes = new List<Type>();
        private KeyValuePair<Type, Action<object, IResolverContext>>[] initializers =
            new KeyValuePair<Type, Action<object, IResolverContext>>[0];

        public Registry(Rules rules) => Rules = rules;

        public Rules Rules { get; }

        /// <summary>Adds a registration; false when AppendNewImplementation finds the implementation already there.</summary>
        public bool Add(Type serviceType, Factory factory, object key, IfAlreadyRegistered? ifAlreadyRegistered)
        {
            lock (sync)
            {
                var existing = Get(serviceType);
                if (ifAlreadyRegistered == IfAlreadyRegistered.AppendNewImplementation &&
                    existing.Any(r => Equals(r.Key, key) && r.Factory.ImplementationType == factory.ImplementationType))
                    return false;
                if (existing.Length == 0 && !registrations.ContainsKey(serviceType))
                    serviceTypes.Add(serviceType);
                registrations[serviceType] = existing.Append(new Registration(serviceType, factory, key)).ToArray();
                return true;
            }
        }

        /// <summary>A snapshot of the registrations of the service, in registration order.</summary>
        public Registration[] Get(Type serviceType)
        {
            lock (sync)
                return registrations.TryGetValue(serviceType, out var found) ? found : None;
        }

        public Registration[] All()
        {
            lock (sync)
                return serviceTypes.SelectMany(t => registrations[t]).ToArray();
        }

        /// <summary>Removes the given registrations of the service.</summary>
        public void Remove(Type serviceType, ICollection<Registration> toRemove)
        {
            lock (sync)
                if (registrations.TryGetValue(serviceType, out var found))
                    registrations[serviceType] = found.Where(r => !toRemove.Contains(r)).ToArray();
        }

        public void AddInitializer(Type targetType, Action<object, IResolverContext> initialize)
        {
            lock (sync)
                initializers = initializers
                    .Append(new KeyValuePair<Type, Action<object, IResolverContext>>(targetType, initialize))
                    .ToArray();
        }

        /// <summary>Runs, in registration order, each initializer whose target type the new instance is.</summary>
        public void RunInitializers(object instance, IResolverContext context)
        {
            if (instance == null)
                return;
            foreach (var initializer in initializers)
                if (initializer.Key.IsInstanceOfType(instance))
                    initializer.Value(instance, context);
        }
    }

    /// <summary>The wrappers the container builds for a service that is not registered as itself.</summary>
    internal static class Wrappers
    {
        private static readonly Type[] FuncTypes =
            { typeof(Func<>), typeof(Func<,>), typeof(Func<,,>), typeof(Func<,,,>), typeof(Func<,,,,>) };

        public static bool CanResolve(Container container, Type serviceType)
        {
            if (!serviceType.IsGenericType)
                return false;
            var definition = serviceType.GetGenericTypeDefinition();
            if (definition == typeof(IEnumerable<>) || definition == typeof(LazyEnumerable<>))
                return true;
            var arguments = serviceType.GetGenericArguments();
            return Array.IndexOf(FuncTypes, definition) >= 0 && container.CanResolve(arguments[arguments.Length - 1]);
        }

        public static bool TryResolve(Container container, Type serviceType, out object wrapper)
        {
            wrapper = null;
            if (!CanResolve(container, serviceType))
                return false;

            var definition = serviceType.GetGenericTypeDefinition();
            var arguments = serviceType.GetGenericArguments();
            string method;
            if (definition == typeof(IEnumerable<>))
                method = nameof(Many);
            else if (definition == typeof(LazyEnumerable<>))
                method = nameof(LazyMany);
            else
                method = "Func" + (arguments.Length - 1);

            wrapper = typeof(Wrappers).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(arguments)
                .Invoke(null, BindingFlags.DoNotWrapExceptions, null, new object[] { container }, null);
            return true;
        }

        private static T[] Many<T>(Container c) => c.ResolveMany(typeof(T)).Cast<T>().ToArray();

        private static LazyEnumerable<T> LazyMany<T>(Container c) => new LazyEnumerable<T>(() => Many<T>(c));

        // A Func resolves its service when called, in the context it was resolved in, passing its arguments on.
        private static Func<R> Func0<R>(Container c) =>
            () => (R)c.Resolve(typeof(R), null, IfUnresolved.Throw);

        private static Func<A1, R> Func1<A1, R>(Container c) =>
            a1 => (R)c.Resolve(typeof(R), null, IfUnresolved.Throw, new[] { Arg<A1>(a1) });

        private static Func<A1, A2, R> Func2<A1, A2, R>(Container c) =>
            (a1, a2) => (R)c.Resolve(typeof(R), null, IfUnresolved.Throw, new[] { Arg<A1>(a1), Arg<A2>(a2) });

        private static Func<A1, A2, A3, R> Func3<A1, A2, A3, R>(Container c) =>
            (a1, a2, a3) => (R)c.Resolve(typeof(R), null, IfUnresolved.Throw,
                new[] { Arg<A1>(a1), Arg<A2>(a2), Arg<A3>(a3) });

        private static Func<A1, A2, A3, A4, R> Func4<A1, A2, A3, A4, R>(Container c) =>
            (a1, a2, a3, a4) => (R)c.Resolve(typeof(R), null, IfUnresolved.Throw,
                new[] { Arg<A1>(a1), Arg<A2>(a2), Arg<A3>(a3), Arg<A4>(a4) });

        private static FuncArgument Arg<T>(T value) => new FuncArgument(typeof(T), value);
    }
}
