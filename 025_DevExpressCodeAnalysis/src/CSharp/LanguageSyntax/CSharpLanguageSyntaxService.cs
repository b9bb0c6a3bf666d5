using DevExpress.CodeAnalysis.LanguageSyntax;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.CSharp.LanguageSyntax {
	/// <summary>C#'s syntax services: one ICSharpSyntaxService per language version (the latest when no options are given).</summary>
	public partial class CSharpLanguageSyntaxService : LanguageSyntaxService {
		partial class CSharpSyntaxService : ICSharpSyntaxService {
			public CSharpSyntaxService(LanguageVersion languageVersion) {
				LanguageVersion = languageVersion;
			}
			public LanguageVersion LanguageVersion { get; }
			public bool IsLocalFunctionStatement(SyntaxNode node) => node is LocalFunctionStatementSyntax;
			public SyntaxToken GetLocalFunctionIdentifier(CSharpSyntaxNode node) => (node as LocalFunctionStatementSyntax)?.Identifier ?? default(SyntaxToken);
		}

		protected override object CreateSyntaxVersionService(ParseOptions options) {
			return new CSharpSyntaxService((options as CSharpParseOptions)?.LanguageVersion ?? LanguageVersion.Latest);
		}
	}
}
