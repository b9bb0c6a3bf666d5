using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.LanguageSyntax {
	/// <summary>
	/// A language's syntax services (a feature of LanguageFeatures): the one for a project's parse options, that
	/// is for the language version the project is written in.
	/// </summary>
	public abstract class LanguageSyntaxService {
		public T GetSyntaxVersionService<T>(ParseOptions options) where T : class {
			return CreateSyntaxVersionService(options) as T;
		}
		protected abstract object CreateSyntaxVersionService(ParseOptions options);
	}
}
