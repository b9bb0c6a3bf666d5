using DevExpress.CodeAnalysis.LanguageSyntax;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;

namespace DevExpress.CodeAnalysis.VisualBasic.LanguageSyntax {
	/// <summary>The Visual Basic syntax of one language version.</summary>
	public interface IVisualBasicSyntaxService {
		LanguageVersion LanguageVersion { get; }
	}

	/// <summary>Visual Basic's syntax services: one IVisualBasicSyntaxService per language version (the latest when no options are given).</summary>
	public class VisualBasicLanguageSyntaxService : LanguageSyntaxService {
		class VisualBasicSyntaxService : IVisualBasicSyntaxService {
			public VisualBasicSyntaxService(LanguageVersion languageVersion) {
				LanguageVersion = languageVersion;
			}
			public LanguageVersion LanguageVersion { get; }
		}

		protected override object CreateSyntaxVersionService(ParseOptions options) {
			return new VisualBasicSyntaxService((options as VisualBasicParseOptions)?.LanguageVersion ?? LanguageVersion.Latest);
		}
	}
}
