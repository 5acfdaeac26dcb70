/*
 * A DryIoc reuse that runs the factory on every resolve, like transient, but registers each
 * disposable result with the current scope so the scope disposes it. Apply wraps the factory
 * expression in a call to TrackScoped. CanApply follows the scoped reuse's rule, and ToExpression
 * points back to the single Reuse instance.
 */
using System;
using SylaLia.V2.Services;
using FastExpressionCompiler.LightExpression;
using ImTools;
using Campus.API.V2.RestClient;
using SylaLia.V2.Repositories;
using SylaLia.V2.Services.PlatformServices;

using DryIoc;
using Polly.Retry;
using static FastExpressionCompiler.LightExpression.Expression;
using ExpressionType = System.Linq.Expressions.ExpressionType;
using System.Reflection;

namespace SylaLia.V2.IoC
{
    internal sealed class TrackedTransient : IReuse, IConvertibleToExpression
    {
        private static readonly MethodInfo trackScopedMethod =
            typeof(TrackedTransient).GetTypeInfo().GetDeclaredMethod(nameof(TrackScoped));

        private readonly Lazy<Expression> expr = Lazy.Of<Expression>(() =>
            Field(null, typeof(TrackedTransient).Field(nameof(Reuse))));

        public static readonly TrackedTransient Reuse = new TrackedTransient();

        private TrackedTransient() { }

        public int Lifespan => 100;
        
        public object Name => "TrackedTransientReuse";

        /// <inheritdoc />
        public Expression Apply(Request request, Expression serviceFactoryExpr)
        {
            // A cast node is unwrapped to reach the real factory expression, and a value-type
            // result is boxed because TrackScoped takes object.
            if (serviceFactoryExpr.NodeType == ExpressionType.Convert)
                serviceFactoryExpr = ((UnaryExpression)serviceFactoryExpr).Operand;

            if (serviceFactoryExpr.Type.IsValueType())
                serviceFactoryExpr = Expression.Convert(serviceFactoryExpr, typeof(object));

            var r = FactoryDelegateCompiler.ResolverContextParamExpr;
            // Passes whether this request throws when unresolved, so a missing scope throws only
            // in that case.
            var throwIfNoScope = Constant(request.IfUnresolved == IfUnresolved.Throw);

            return Call(trackScopedMethod, r, throwIfNoScope, serviceFactoryExpr);
        }

        public static object TrackScoped(IResolverContext r, bool throwIfNoScope, object item)
        {
            if (!(item is IDisposable disposable))
                return item;

            // If there is no current scope and throwing is off, the ?. yields null, so the resolve
            // returns null instead of the item.
            return r.GetCurrentScope(throwIfNoScope)?.TrackDisposableWithoutDisposalOrder(disposable);
        }

        /// <inheritdoc />
        public bool CanApply(Request request) => DryIoc.Reuse.Scoped.CanApply(request);

        public Expression ToExpression(Func<object, Expression> fallbackConverter) => expr.Value;

        public override string ToString() => Name.ToString();
    }
}
