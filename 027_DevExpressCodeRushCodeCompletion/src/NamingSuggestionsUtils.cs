/*
 * Holds shared pieces for the naming features: the placeholder type name for untyped declarations,
 * and a test of whether a type symbol can be used.
 */
using Microsoft.CodeAnalysis;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.VisualBasic;
using DevExpress.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.VisualBasic;
using DevExpress.CodeAnalysis.LanguageSyntax;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions {
    public static class NamingSuggestionsUtils {
        public const string STR_SpecialVarTypeName = "var";
        /// <summary>
        /// Rejects null, error types from unresolved or broken type syntax, and void.
        /// </summary>
        public static bool IsValidSymbol(ITypeSymbol symbol) {
            if (symbol == null)
                return false;
            if (symbol.IsAnyKind(SymbolKind.ErrorType))
                return false;
            if (symbol.SpecialType == SpecialType.System_Void)
                return false;
            return true;
        }
    }
}
