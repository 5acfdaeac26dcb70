// Stand-in for DryIoc (the IoC container): the few FastExpressionCompiler.LightExpression types that DryIoc 4
// embeds, written from the app's callers (IoC/TrackedTransient.cs builds a reuse expression from them).
// The container does not compile these trees: it evaluates them directly.
using System;
using System.Collections.Generic;
using System.Reflection;
using ExpressionType = System.Linq.Expressions.ExpressionType;

namespace FastExpressionCompiler.LightExpression
{
    /// <summary>A node of an expression tree that the container can evaluate.</summary>
    public abstract class Expression
    {
        public abstract ExpressionType NodeType { get; }

        public abstract Type Type { get; }

        internal abstract object Evaluate(IReadOnlyDictionary<ParameterExpression, object> parameters);

        public static Expression Field(Expression instance, FieldInfo field) => new FieldExpression(instance, field);

        public static Expression Constant(object value) =>
            new ConstantExpression(value, value?.GetType() ?? typeof(object));

        public static UnaryExpression Convert(Expression expression, Type type) =>
            new UnaryExpression(ExpressionType.Convert, expression, type);

        public static Expression Call(MethodInfo method, params Expression[] arguments) =>
            new MethodCallExpression(null, method, arguments);
    }

    public sealed class UnaryExpression : Expression
    {
        private readonly ExpressionType nodeType;
        private readonly Type type;

        internal UnaryExpression(ExpressionType nodeType, Expression operand, Type type)
        {
            this.nodeType = nodeType;
            Operand = operand ?? throw new ArgumentNullException(nameof(operand));
            this.type = type ?? throw new ArgumentNullException(nameof(type));
        }

        public Expression Operand { get; }
        public override ExpressionType NodeType => nodeType;
        public override Type Type => type;

        // Only conversions are built: boxing or a reference cast leaves the evaluated object as it is.
        internal override object Evaluate(IReadOnlyDictionary<ParameterExpression, object> parameters)
        {
            var value = Operand.Evaluate(parameters);
            // A value that is not already of the target type throws here, so numeric conversions
            // such as int to long fail and a null passes even to a value type; a Convert node
            // compiled by the library, as in System.Linq.Expressions, converts the number instead,
            // and unboxing null there throws.
            if (value != null && !type.IsInstanceOfType(value))
                throw new InvalidCastException($"Cannot convert {value.GetType()} to {type}.");
            return value;
        }
    }

    public sealed class ParameterExpression : Expression
    {
        private readonly Type type;

        internal ParameterExpression(Type type, string name)
        {
            this.type = type;
            Name = name;
        }

        public string Name { get; }
        public override ExpressionType NodeType => ExpressionType.Parameter;
        public override Type Type => type;

        internal override object Evaluate(IReadOnlyDictionary<ParameterExpression, object> parameters) =>
            parameters != null && parameters.TryGetValue(this, out var value)
                ? value
                : throw new InvalidOperationException($"Parameter '{Name}' has no value.");

        public override string ToString() => Name;
    }

    internal sealed class ConstantExpression : Expression
    {
        private readonly object value;
        private readonly Type type;

        public ConstantExpression(object value, Type type)
        {
            this.value = value;
            this.type = type;
        }

        public override ExpressionType NodeType => ExpressionType.Constant;
        public override Type Type => type;
        internal override object Evaluate(IReadOnlyDictionary<ParameterExpression, object> parameters) => value;
    }

    internal sealed class FieldExpression : Expression
    {
        private readonly Expression instance;
        private readonly FieldInfo fieldInfo;

        public FieldExpression(Expression instance, FieldInfo field)
        {
            this.instance = instance;
            this.fieldInfo = field ?? throw new ArgumentNullException(nameof(field));
        }

        public override ExpressionType NodeType => ExpressionType.MemberAccess;
        public override Type Type => fieldInfo.FieldType;

        internal override object Evaluate(IReadOnlyDictionary<ParameterExpression, object> parameters) =>
            fieldInfo.GetValue(instance?.Evaluate(parameters));
    }

    internal sealed class MethodCallExpression : Expression
    {
        private readonly Expression instance;
        private readonly MethodInfo method;
        private readonly Expression[] arguments;

        public MethodCallExpression(Expression instance, MethodInfo method, Expression[] arguments)
        {
            this.instance = instance;
            this.method = method ?? throw new ArgumentNullException(nameof(method));
            this.arguments = arguments ?? Array.Empty<Expression>();
        }

        public override ExpressionType NodeType => ExpressionType.Call;
        public override Type Type => method.ReturnType;

        internal override object Evaluate(IReadOnlyDictionary<ParameterExpression, object> parameters)
        {
            var target = instance?.Evaluate(parameters);
            var values = new object[arguments.Length];
            for (var i = 0; i < values.Length; i++)
                values[i] = arguments[i].Evaluate(parameters);
            return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, values, null);
        }
    }

    /// <summary>
    /// The container's own node: evaluating it runs a piece of the container (creating a service, or
    /// applying one of the built-in reuses) for the resolver context bound to the evaluated tree.
    /// </summary>
    internal sealed class ContainerExpression : Expression
    {
        private readonly Type type;
        private readonly Func<IReadOnlyDictionary<ParameterExpression, object>, object> evaluate;

        public ContainerExpression(Type type, Func<IReadOnlyDictionary<ParameterExpression, object>, object> evaluate)
        {
            this.type = type;
            this.evaluate = evaluate;
        }

        public override ExpressionType NodeType => ExpressionType.Extension;
        public override Type Type => type;

        internal override object Evaluate(IReadOnlyDictionary<ParameterExpression, object> parameters) =>
            evaluate(parameters);
    }
}
