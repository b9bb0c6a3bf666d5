using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeAnalysis.VisualBasic.Refactorings.AddParameter {
    partial class AddParameterVisualBasicHelper {
        /// <summary>The keyword of a predefined type (Integer, String, ...); null for any other type.</summary>
        public string GetPredefinedTypeName(SyntaxNode paramType) => (paramType as PredefinedTypeSyntax)?.Keyword.ValueText;
    }
}
