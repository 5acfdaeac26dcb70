/*
 * Hands disposables to a DryIoc scope through IScopeLifetime so the scope disposes them when it
 * ends, logging each addition at Debug level.
 */
using System;
using DryIoc;
using Serilog;

namespace SylaLia.V2 {
    
    public class ScopeLifetime : IScopeLifetime {
        private readonly string scopeName;
        private readonly Action<IDisposable> addAction;

        private ScopeLifetime(IScope scope) {
            scopeName = scope.Name.ToString();
            // Items are tracked without a disposal order, so no sequence among them is promised.
            addAction = disposable => scope.TrackDisposableWithoutDisposalOrder(disposable);
        }
        
        
        public static IScopeLifetime CreateFrom(IScope scope) {
            return new ScopeLifetime(scope);
        }
        
        public void Add(IDisposable disposable) {
            addAction(disposable);
            Log.Logger.Debug("{ItemType} added to Scope {Scope}", disposable.GetType().Name, scopeName);
        }
    }
}
