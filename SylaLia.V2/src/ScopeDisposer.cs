/*
 * Wraps a DryIoc scope behind IScopeDisposer: disposing it disposes the scope, then logs an
 * Information entry tagged with the scope's name.
 */
using System;
using DryIoc;
using Serilog;

namespace SylaLia.V2 {
    
    public class ScopeDisposer : IScopeDisposer {
        private readonly Action dispose;
        private readonly string scopeName;

        private ScopeDisposer(Action disposeAction, string scopeName) {
            dispose = disposeAction;
            this.scopeName = scopeName;
        }
        
        public static IScopeDisposer CreateFrom(IScope scope) {
            return new ScopeDisposer(scope.Dispose, scope.Name.ToString());
        }
        
        /// <summary>
        /// The log line runs after disposal, so it is skipped if the scope's Dispose throws.
        /// </summary>
        public void Dispose() {
            dispose();
            Log.Logger
                .WithTag($"ScopeDisposer[{scopeName}]")
                .Information("Scope is disposed");
        }
    }
}
