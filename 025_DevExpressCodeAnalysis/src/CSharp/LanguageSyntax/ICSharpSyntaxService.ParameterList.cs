using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace DevExpress.CodeAnalysis.CSharp.LanguageSyntax {
	public partial interface ICSharpSyntaxService {
		/// <summary>The parameter list of a local function statement (null for another node).</summary>
		SyntaxNode GetParameterList(CSharpSyntaxNode node);
	}
}
