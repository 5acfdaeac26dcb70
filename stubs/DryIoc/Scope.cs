// Stand-in for DryIoc (the IoC container): scopes, written from the app's callers (ScopeLifetime.cs,
// ScopeDisposer.cs, IoC/TrackedTransient.cs and the scopes CompositionRoot.cs opens).
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace DryIoc
{
    /// <summary>A scope: keeps its scoped instances and used instances, and disposes what it tracks.</summary>
    public interface IScope : IDisposable
    {
        object Name { get; }

        /// <summary>Tracks the item so that disposing the scope disposes it; returns the item.</summary>
        T TrackDisposableWithoutDisposalOrder<T>(T item) where T : IDisposable;
    }

    internal sealed class Scope : IScope
    {
        private readonly object sync = new object();
        private readonly Dictionary<int, Entry> items = new Dictionary<int, Entry>();
        private readonly Dictionary<Type, object> used = new Dictionary<Type, object>();
        private readonly List<IDisposable> disposables = new List<IDisposable>();
        private bool disposed;

        public Scope(Scope parent, object name)
        {
            Parent = parent;
            Name = name;
        }

        public object Name { get; }

        /// <summary>The scope that was current when this one was opened; used instances are looked up through it.</summary>
        public Scope Parent { get; }

        public bool IsDisposed
        {
            get { lock (sync) return disposed; }
        }

        /// <summary>The instance this scope keeps for the factory, created on first request.</summary>
        public object GetOrAdd(int factoryId, Func<object> create, bool trackDisposable)
        {
            Entry entry;
            lock (sync)
            {
                ThrowIfDisposed();
                if (!items.TryGetValue(factoryId, out entry))
                    items[factoryId] = entry = new Entry();
            }

            lock (entry)
            {
                if (entry.HasValue)
                    return entry.Value;
                if (entry.Creating)
                    throw new ContainerException($"Recursive dependency while creating the instance kept in scope {this}.");
                entry.Creating = true;
                try
                {
                    var value = create();
                    if (trackDisposable && value is IDisposable disposable)
                        Track(disposable);
                    entry.Value = value;
                    entry.HasValue = true;
                    return value;
                }
                finally
                {
                    entry.Creating = false;
                }
            }
        }

        public T TrackDisposableWithoutDisposalOrder<T>(T item) where T : IDisposable
        {
            if (item != null)
                Track(item);
            return item;
        }

        public void Track(IDisposable item)
        {
            lock (sync)
            {
                ThrowIfDisposed();
                disposables.Add(item);
            }
        }

        /// <summary>Tracks a child scope; the child leaves the list when it is disposed first.</summary>
        public void TrackChild(Scope child) => Track(child);

        public void SetUsed(Type serviceType, object instance)
        {
            lock (sync)
            {
                ThrowIfDisposed();
                used[serviceType] = instance;
            }
        }

        public bool TryGetUsed(Type serviceType, out object instance)
        {
            lock (sync)
                return used.TryGetValue(serviceType, out instance);
        }

        /// <summary>Disposes what the scope tracks, the latest first; every item is disposed even if one throws.</summary>
        public void Dispose()
        {
            IDisposable[] toDispose;
            lock (sync)
            {
                if (disposed)
                    return;
                disposed = true;
                toDispose = disposables.ToArray();
                disposables.Clear();
                items.Clear();
                used.Clear();
            }

            Parent?.Untrack(this);

            ExceptionDispatchInfo first = null;
            for (var i = toDispose.Length - 1; i >= 0; i--)
            {
                try
                {
                    toDispose[i].Dispose();
                }
                catch (Exception ex)
                {
                    first ??= ExceptionDispatchInfo.Capture(ex);
                }
            }
            first?.Throw();
        }

        private void Untrack(Scope child)
        {
            lock (sync)
                disposables.Remove(child);
        }

        private void ThrowIfDisposed()
        {
            if (disposed)
                throw new ContainerException($"Scope {this} is disposed.");
        }

        public override string ToString() => Name == null ? "{no name}" : "{" + Name + "}";

        private sealed class Entry
        {
            public bool HasValue;
            public bool Creating;
            public object Value;
        }
    }

    /// <summary>The name of a scope opened for a registration with openResolutionScope.</summary>
    internal sealed class ResolutionScopeName
    {
        public ResolutionScopeName(Type serviceType, object serviceKey)
        {
            ServiceType = serviceType;
            ServiceKey = serviceKey;
        }

        public Type ServiceType { get; }
        public object ServiceKey { get; }

        public override string ToString() =>
            ServiceKey == null ? ServiceType.Name : ServiceType.Name + ":" + ServiceKey;
    }
}
