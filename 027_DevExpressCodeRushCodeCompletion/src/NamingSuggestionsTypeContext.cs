/*
 * Describes the declaration being named: its declaration kind, language, resolved type symbol and
 * type as written. For declarations without a written type, TypeSymbol is null and TypeName is
 * "var".
 */
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions {
    public class NamingSuggestionsTypeContext {
        public NamingSuggestionsTypeContext(ITypeSymbol typeSymbol, string typeName, DeclarationType declarationType, string language) {
            TypeSymbol = typeSymbol;
            TypeName = typeName;
            DeclarationType = declarationType;
            Language = language;
        }
        public ITypeSymbol TypeSymbol { get; }
        public string TypeName { get; }
        public DeclarationType DeclarationType { get; }
        public string Language { get; }
    }
}
