/*
 * Pairs a value with a separate lifetime object; disposing the pair disposes only that lifetime,
 * never the value itself.
 */
using System;

namespace SylaLia.V2.Common
{
    public class Disposable<T> : IDisposable<T>
    {
        private readonly IDisposable _disposeLifetime;

        public Disposable(T value, IDisposable disposeLifetime)
        {
            Value = value;
            _disposeLifetime = disposeLifetime;
        }

        public T Value { get; }
        
        public void Dispose() => _disposeLifetime.Dispose();
    }
}
