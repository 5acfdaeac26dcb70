// Stand-in for ReactiveUI.Fody.Helpers.ReactiveAttribute (ReactiveUI.Fody package), written from its callers.
// Marks an auto-property of a ReactiveObject whose setter the ReactiveUI weaver (../Weaver) rewrites so that
// setting a different value raises PropertyChanging/PropertyChanged. On a class that is not a ReactiveObject,
// or on a property with a hand-written setter or no body (interfaces), the weaver leaves it as it is.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
