// Stand-in for DryIoc (the IoC container): the members of the ImTools namespace embedded in DryIoc 4 that the app
// uses, written from the app's callers (Lazy.Of in IoC/TrackedTransient.cs, Unit in the question views,
// ArrayTools.ForEach in Views/HeaderPage.cs).
using System;

namespace ImTools
{
    /// <summary>A value with no information, used as the item of signal-only observables.</summary>
    public readonly struct Unit : IEquatable<Unit>
    {
        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
        public static bool operator ==(Unit left, Unit right) => true;
        public static bool operator !=(Unit left, Unit right) => false;
    }

    /// <summary>Type-inferring factory for <see cref="System.Lazy{T}"/>.</summary>
    public static class Lazy
    {
        public static System.Lazy<T> Of<T>(Func<T> valueFactory) => new System.Lazy<T>(valueFactory);
    }

    public static class ArrayTools
    {
        /// <summary>Runs the action for each item of the array, in order.</summary>
        public static void ForEach<T>(this T[] source, Action<T> action)
        {
            if (source == null)
                return;
            foreach (var item in source)
                action(item);
        }
    }
}
