/*
 * Returns the move-type-to-namespace helper for C# or Visual Basic, or null for any other
 * language. The static constructor creates one helper per language, and every caller shares those
 * two instances. The context, document and project overloads each turn their input into a language
 * name string and pass it to the string overload. A null input at any point becomes a null
 * language and so a null result.
 */
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.CrossLanguage.Refactorings.MoveTypeToNamespace {
	public static class MoveTypeToNamespaceService {
		private static IMoveTypeToNamespaceService CSharpLanguageHelper;
		private static IMoveTypeToNamespaceService VBLanguageHelper;

		static MoveTypeToNamespaceService() {
			CSharpLanguageHelper = new MoveTypeToNamespaceCSharpService();
			VBLanguageHelper = new MoveTypeToNamespaceVisualBasicService();
		}

		public static IMoveTypeToNamespaceService GetLanguageService(RefactoringContext context) {
			// WaitForResult blocks the calling thread until the document's language is known.
			return GetLanguageService(context?.Document?.GetLanguage().WaitForResult());
		}

		public static IMoveTypeToNamespaceService GetLanguageService(Document document) {
			return GetLanguageService(document?.GetLanguage().WaitForResult());
		}

		public static IMoveTypeToNamespaceService GetLanguageService(Project project) {
			return GetLanguageService(project?.Language);
		}

		/// <summary>
		/// The check is exact string equality against Roslyn's LanguageNames constants.
		/// </summary>
		public static IMoveTypeToNamespaceService GetLanguageService(string language) {
			if (language == LanguageNames.CSharp)
				return CSharpLanguageHelper;
			if (language == LanguageNames.VisualBasic)
				return VBLanguageHelper;
			return null;
		}
	}
}
