// Stand-in for DryIoc (the IoC container): reuses, the resolution request and the expression hooks that a custom
// reuse (the app's IoC/TrackedTransient.cs) builds on, written from the app's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using FastExpressionCompiler.LightExpression;

namespace DryIoc
{
    /// <summary>
    /// How long a created instance is kept. The container wraps the expression that creates the service in the
    /// reuse's <see cref="Apply"/> and evaluates the resulting tree, with the resolver context bound to
    /// <see cref="FactoryDelegateCompiler.ResolverContextParamExpr"/>.
    /// </summary>
    public interface IReuse
    {
        int Lifespan { get; }

        object Name { get; }

        Expression Apply(Request request, Expression serviceFactoryExpr);

        bool CanApply(Request request);
    }

    /// <summary>A reuse that can stand in generated code as an expression of its own.</summary>
    public interface IConvertibleToExpression
    {
        Expression ToExpression(Func<object, Expression> fallbackConverter);
    }

    public static class Reuse
    {
        /// <summary>A new instance on every resolve (the default reuse).</summary>
        public static readonly IReuse Transient = new TransientReuse();

        /// <summary>One instance per container, disposed with it.</summary>
        public static readonly IReuse Singleton = new SingletonReuse();

        /// <summary>One instance per current scope, disposed with that scope; resolving it with no open scope throws.</summary>
        public static readonly IReuse Scoped = new ScopedReuse();

        private abstract class BuiltInReuse : IReuse
        {
            public abstract int Lifespan { get; }
            public abstract object Name { get; }
            public virtual bool CanApply(Request request) => true;

            public Expression Apply(Request request, Expression serviceFactoryExpr) =>
                new ContainerExpression(serviceFactoryExpr.Type, parameters =>
                    Reuse(request, () => serviceFactoryExpr.Evaluate(parameters)));

            protected abstract object Reuse(Request request, Func<object> create);

            public override string ToString() => Name.ToString();
        }

        private sealed class TransientReuse : BuiltInReuse
        {
            public override int Lifespan => 0;
            public override object Name => "Transient";

            protected override object Reuse(Request request, Func<object> create)
            {
                var instance = create();
                var setup = request.Factory.Setup;
                if (instance is IDisposable disposable && !setup.PreventDisposal &&
                    (setup.TrackDisposableTransient || request.Context.Rules.TrackingDisposableTransients))
                    (request.Context.Current ?? request.Context.SingletonScope).Track(disposable);
                return instance;
            }
        }

        private sealed class SingletonReuse : BuiltInReuse
        {
            public override int Lifespan => 1000;
            public override object Name => "Singleton";

            protected override object Reuse(Request request, Func<object> create) =>
                request.Context.SingletonScope.GetOrAdd(request.Factory.Id, create, !request.Factory.Setup.PreventDisposal);
        }

        private sealed class ScopedReuse : BuiltInReuse
        {
            public override int Lifespan => 100;
            public override object Name => "Scoped";

            public override bool CanApply(Request request) => request.Context.CurrentScope != null;

            protected override object Reuse(Request request, Func<object> create)
            {
                var scope = request.Context.Current;
                if (scope == null)
                {
                    if (request.IfUnresolved == IfUnresolved.ReturnDefault)
                        return null;
                    throw new ContainerException(
                        $"Unable to resolve scoped {request.ServiceType}: no scope is open.");
                }
                return scope.GetOrAdd(request.Factory.Id, create, !request.Factory.Setup.PreventDisposal);
            }
        }
    }

    /// <summary>One service being resolved: which registration, in which resolver context, and with which Func arguments.</summary>
    public sealed class Request
    {
        internal Request(Container context, Type serviceType, object serviceKey, Factory factory,
            IfUnresolved ifUnresolved, FuncArgument[] args)
        {
            Context = context;
            ServiceType = serviceType;
            ServiceKey = serviceKey;
            Factory = factory;
            IfUnresolved = ifUnresolved;
            Args = args;
        }

        public IfUnresolved IfUnresolved { get; }

        internal Container Context { get; }
        internal Type ServiceType { get; }
        internal object ServiceKey { get; }
        internal Factory Factory { get; }
        internal FuncArgument[] Args { get; }

        public override string ToString() => $"Resolve {ServiceType} with {Factory}";
    }

    /// <summary>An argument passed through a Func wrapper to the constructor of the service it creates.</summary>
    internal sealed class FuncArgument
    {
        public FuncArgument(Type type, object value)
        {
            Type = type;
            Value = value;
        }

        public Type Type { get; }
        public object Value { get; }
        public bool Used { get; set; }
    }

    public static class FactoryDelegateCompiler
    {
        /// <summary>The resolver context parameter (<c>r</c>) of every resolution tree.</summary>
        public static readonly ParameterExpression ResolverContextParamExpr =
            new ParameterExpression(typeof(IResolverContext), "r");
    }

    public static class ReflectionTools
    {
        /// <summary>The field of that name, static or instance, public or not; null if there is none.</summary>
        public static FieldInfo Field(this Type type, string name) =>
            type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);

        public static bool IsValueType(this Type type) => type.IsValueType;
    }

    /// <summary>
    /// The registered implementations of a service, resolved each time the collection is enumerated (injected for
    /// a <c>LazyEnumerable&lt;T&gt;</c> dependency).
    /// </summary>
    public sealed class LazyEnumerable<T> : IEnumerable<T>
    {
        private readonly Func<IEnumerable<T>> items;

        internal LazyEnumerable(Func<IEnumerable<T>> items) => this.items = items;

        public IEnumerator<T> GetEnumerator() => items().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
