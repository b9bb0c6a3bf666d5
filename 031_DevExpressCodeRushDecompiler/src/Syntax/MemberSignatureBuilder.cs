using System.Linq;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.Syntax {
    /// <summary>
    /// The parameter list that keeps a method's overloads apart after its metadata full name: "(int count, ref string text)",
    /// each type written with the format given (the text the metadata path builder matches its overloads' display text with);
    /// empty for other symbols.
    /// </summary>
    public static class MemberSignatureBuilder {
        public static string GetSignature(ISymbol symbol, SymbolDisplayFormat format) {
            var method = symbol as IMethodSymbol;
            if(method == null)
                return string.Empty;
            return "(" + string.Join(", ", method.Parameters.Select(p => (p.RefKind == RefKind.None ? "" : "ref ") + p.Type.ToDisplayString(format) + " " + p.Name)) + ")";
        }
    }
}
