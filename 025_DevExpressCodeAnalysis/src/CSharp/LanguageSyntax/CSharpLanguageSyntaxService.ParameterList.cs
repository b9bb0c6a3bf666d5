using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.CSharp.LanguageSyntax {
	public partial class CSharpLanguageSyntaxService {
		partial class CSharpSyntaxService {
			public SyntaxNode GetParameterList(CSharpSyntaxNode node) => (node as LocalFunctionStatementSyntax)?.ParameterList;
		}
	}
}
