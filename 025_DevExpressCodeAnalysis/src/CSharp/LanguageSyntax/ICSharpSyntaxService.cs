using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace DevExpress.CodeAnalysis.CSharp.LanguageSyntax {
	/// <summary>The C# syntax of one language version.</summary>
	public partial interface ICSharpSyntaxService {
		LanguageVersion LanguageVersion { get; }
		bool IsLocalFunctionStatement(SyntaxNode node);
		SyntaxToken GetLocalFunctionIdentifier(CSharpSyntaxNode node);
	}
}
