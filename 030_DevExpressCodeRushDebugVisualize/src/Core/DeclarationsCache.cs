/*
 * Caches one debugger symbol cache per debug scope, keyed by the scope's name, and returns it for
 * a debugger context. GetSymbolCache builds an entry on first request, or when the context's
 * semantic model differs from the cached one. The Clear overloads drop every entry or one scope's
 * entry.
 */
using DevExpress.CodeRush.DebugVisualizer.UI;
using Microsoft.CodeAnalysis;
using System.Collections.Generic;
using DebuggerSemanticModel2 = DevExpress.CodeAnalysis.Debugger.ISymbolCache;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
    class DeclarationsCache: IDeclarationsCache
    {
        Dictionary<string, DebuggerSemanticModel2> cache = new Dictionary<string, DebuggerSemanticModel2>();

        public void Clear()
        {
            cache.Clear();
        }

        public void Clear(IDebugScope scope)
        {
            cache.Remove(scope.Name);
        }

        public DebuggerSemanticModel2 GetSymbolCache(IDebuggerContext context)
        {
            // A null context or a context without a scope gets null, and nothing is cached.
            if (context?.Scope == null)
                return null;
            DebuggerSemanticModel2 existing;
            var scope = context.Scope;
            SemanticModel model = context.SemanticModel;            
            // A different model instance under the same scope name replaces the entry instead of
            // adding a second one.
            if (!cache.TryGetValue(scope.Name, out existing) || (existing.SemanticModel != model))
            {                
                existing = context.CurrentStatementAnalyzer.CreateSymbolCache(model, context.Document?.Project?.Solution);
                cache[scope.Name] = existing;
            }
            return existing;
        }

        internal int Count { get { return cache.Count; } }
    }
}
