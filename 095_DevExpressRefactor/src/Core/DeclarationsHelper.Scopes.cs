using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core {
	public partial class DeclarationsHelper {
		/// <summary>The class, interface, struct or module the element is declared in, or null.</summary>
		static LanguageElement GetParentClassInterfaceStructOrModule(IElement element) {
			LanguageElement languageElement = element as LanguageElement;
			return languageElement == null ? null : languageElement.GetParentClassInterfaceStructOrModule();
		}
	}
}
