/*
 * Counts the types that descend from a type declaration. The search covers the CodeRush active
 * solution by default or a scope the caller supplies. A null type, a null solution or a null
 * descendant array gives 0.
 */
using DevExpress.CodeRush.StructuralParser;

using DevExpress.CodeRush.Core;

namespace MivoVo.Metrics
{
    public static class NumberOfChildren
    {
        public static int GetValue(TypeDeclaration type)
        {
            if (null == type)
                return 0;
            IElement activeSolution = CodeRush.Source.ActiveSolution;
            if (null == activeSolution)
                return 0;

            return GetValue(type, activeSolution);
        }

        internal static int GetValue(TypeDeclaration type, IElement scope)
        {
            if (null == type)
                return 0;
            ITypeElement[] descendants = type.GetDescendants(scope);
            if (null == descendants)
                return 0;
            return descendants.Length;
        }
    }
}
