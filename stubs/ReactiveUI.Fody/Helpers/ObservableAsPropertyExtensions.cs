// Stand-in for ReactiveUI.Fody.Helpers.ObservableAsPropertyExtensions (ReactiveUI.Fody package), written from its callers:
// `observable.ToPropertyEx(this, x => x.Prop [, initialValue: v] [, scheduler: s])`, its result often passed to DisposeWith.
// It makes an ObservableAsPropertyHelper that raises the owner's change notifications for the property, stores it in
// the field that the ReactiveUI weaver (../Weaver) added for that [ObservableAsProperty] property, and returns it.
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reflection;

namespace ReactiveUI.Fody.Helpers
{
    public static class ObservableAsPropertyExtensions
    {
        /// <summary>Name of the field the weaver adds for property <paramref name="propertyName"/>; the weaver uses the same rule.</summary>
        internal static string HelperFieldName(string propertyName) => "<" + propertyName + ">$ObservableAsPropertyHelper";

        private static readonly ConcurrentDictionary<(Type, string), FieldInfo> Fields = new ConcurrentDictionary<(Type, string), FieldInfo>();

        public static ObservableAsPropertyHelper<TRet> ToPropertyEx<TObj, TRet>(
            this IObservable<TRet> item,
            TObj source,
            Expression<Func<TObj, TRet>> property,
            TRet initialValue = default,
            bool deferSubscription = false,
            IScheduler scheduler = null)
            where TObj : ReactiveObject
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (property == null) throw new ArgumentNullException(nameof(property));

            var member = PropertyOf(property);
            var field = Fields.GetOrAdd((member.DeclaringType, member.Name), key => FindField(key.Item1, key.Item2));

            // The helper is made without subscribing, stored where the woven getter reads it, and only then
            // connected: a value the source gives at once is announced when the getter can already return it.
            var helper = item.ToProperty(source, member.Name, initialValue, deferSubscription: true, scheduler);
            field.SetValue(source, helper);
            if (!deferSubscription)
            {
                _ = helper.Value;
            }

            return helper;
        }

        private static PropertyInfo PropertyOf(LambdaExpression property)
        {
            var body = property.Body;
            while (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
            {
                body = unary.Operand;
            }

            if (body is MemberExpression memberExpression
                && memberExpression.Member is PropertyInfo propertyInfo
                && memberExpression.Expression is ParameterExpression)
            {
                return propertyInfo;
            }

            throw new ArgumentException("ToPropertyEx needs a lambda that reads a property of its parameter, like x => x.Name; got " + property, nameof(property));
        }

        private static FieldInfo FindField(Type declaringType, string propertyName)
        {
            var field = declaringType.GetField(HelperFieldName(propertyName), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (field == null)
            {
                throw new InvalidOperationException(
                    "ToPropertyEx: " + declaringType.FullName + "." + propertyName + " has no helper field. Mark the property " +
                    "[ObservableAsProperty] and build its assembly with the ReactiveUI weaver (stubs/ReactiveUI.Fody/ReactiveUI.Fody.targets).");
            }

            return field;
        }
    }
}
