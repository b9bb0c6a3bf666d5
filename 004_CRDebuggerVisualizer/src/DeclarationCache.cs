/*
 * Memoizes declaration lookups by element through DebuggerVisualizerPlugIn.Resolver, resolving
 * each distinct element at most once. Null results are cached as well, so an unresolved element is
 * not resolved again.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    class DeclarationCache : IDeclarationCache 
    {
        private readonly Dictionary<IElement, IElement> _Cache = new Dictionary<IElement, IElement>();

        public IElement FindDeclaration(IElement element)
        {
            IElement declaration;
            if (!_Cache.TryGetValue(element, out declaration))
            {
                declaration = DebuggerVisualizerPlugIn.Resolver.GetDeclaration(element);
                _Cache.Add(element, declaration);
            }
            return declaration;
        }
    }
}
