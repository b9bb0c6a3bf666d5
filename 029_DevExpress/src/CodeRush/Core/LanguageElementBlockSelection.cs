using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Selects a language element's whole block in a text view.
	/// </summary>
	public static class LanguageElementBlockSelection {
		/// <summary>
		/// Selects the element's full block (its range with the comments written just before it,
		/// see GetFullBlockRange) in the view; with ensureVisible the view scrolls to it. Nothing
		/// happens without an element or a view.
		/// </summary>
		public static void SelectFullBlock(this LanguageElement element, TextView view, bool ensureVisible) {
			if (element == null || view == null)
				return;
			view.Select(element.GetFullBlockRange(), ensureVisible);
		}
	}
}
