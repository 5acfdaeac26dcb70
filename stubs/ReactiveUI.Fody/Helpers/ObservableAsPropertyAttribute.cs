// Stand-in for ReactiveUI.Fody.Helpers.ObservableAsPropertyAttribute (ReactiveUI.Fody package), written from its callers.
// Put on a property (`[ObservableAsProperty] public T X { get; }`) or on its getter
// (`public T X { [ObservableAsProperty] get; }`). The ReactiveUI weaver (../Weaver) adds a field holding the
// ObservableAsPropertyHelper<T> that ToPropertyEx makes and rewrites the getter to return that helper's Value
// (default(T) until ToPropertyEx has run).
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class ObservableAsPropertyAttribute : Attribute
    {
    }
}
