using DevExpress.CodeRush.StructuralParser;

namespace Refactor_InlineResult {
	public partial class InlineResultPlugIn {
		/// <summary>
		/// The variable declaration the active element is, or stands in (its type, its initializer), up to the statement
		/// that holds it; null elsewhere. The caret must then be on its name (IsValidSelection) and its block must return it
		/// (GetActiveReturn).
		/// </summary>
		private Variable GetActiveVariable(LanguageElement active) {
			for (LanguageElement element = active; element != null; element = element.Parent) {
				if (element is Variable)
					return (Variable)element;
				if (element is Statement)
					return null;
			}
			return null;
		}
	}
}
