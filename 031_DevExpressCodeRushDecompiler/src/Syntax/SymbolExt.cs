using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.Syntax {
    public static class SymbolExt {
        /// <summary>
        /// A symbol's name as metadata gives it, with its namespace and the types that contain it (generic arity
        /// included: List`1); a member's is its declaring type's name, a dot and its own.
        /// </summary>
        public static string GetMetadataFullName(this ISymbol symbol) {
            if(symbol == null)
                return null;
            string container = symbol.ContainingType != null ? GetMetadataFullName(symbol.ContainingType)
                : symbol.ContainingNamespace != null && !symbol.ContainingNamespace.IsGlobalNamespace ? symbol.ContainingNamespace.ToDisplayString() : null;
            return string.IsNullOrEmpty(container) ? symbol.MetadataName : container + "." + symbol.MetadataName;
        }
    }
}
