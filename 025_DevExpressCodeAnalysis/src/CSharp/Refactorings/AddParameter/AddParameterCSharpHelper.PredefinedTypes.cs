using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.CSharp.Refactorings.AddParameter {
	partial class AddParameterCSharpHelper {
		/// <summary>The keyword of a predefined type (int, string, ...); null for any other type.</summary>
		public string GetPredefinedTypeName(SyntaxNode paramType) => (paramType as PredefinedTypeSyntax)?.Keyword.ValueText;
	}
}
