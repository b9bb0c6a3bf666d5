using DevExpress.CodeAnalysis.LanguageSyntax;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace DevExpress.CodeAnalysis.CSharp.LanguageSyntax {
	/// <summary>C#'s syntax services: one ICSharpSyntaxService per language version (the latest when no options are given).</summary>
	public class CSharpLanguageSyntaxService : LanguageSyntaxService {
		class CSharpSyntaxService : ICSharpSyntaxService {
			public CSharpSyntaxService(LanguageVersion languageVersion) {
				LanguageVersion = languageVersion;
			}
			public LanguageVersion LanguageVersion { get; }
		}

		protected override object CreateSyntaxVersionService(ParseOptions options) {
			return new CSharpSyntaxService((options as CSharpParseOptions)?.LanguageVersion ?? LanguageVersion.Latest);
		}
	}
}
