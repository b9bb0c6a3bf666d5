using DevExpress.CodeRush.Platform;
using DevExpress.CodeAnalysis.LanguageSyntax;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	public static partial class DocumentExt {
		public static SyntaxTree GetSyntaxTreeSync(this Document document) => document?.GetSyntaxTreeAsync().WaitForResult();
		/// <summary>The syntax service (ICSharpSyntaxService, IVisualBasicSyntaxService) of the document's language at its project's language version; null for a language with none.</summary>
		public static T GetCurrentSyntaxService<T>(this Document document) where T : class
			=> document?.Project.Language.GetFeature<LanguageSyntaxService>()?.GetSyntaxVersionService<T>(document.Project.ParseOptions);
	}
}
