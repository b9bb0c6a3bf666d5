using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Selects a language element's code in the editor.
	/// </summary>
	public static class LanguageElementSelection {
		/// <summary>
		/// Selects the element's range in the active text view; with ensureVisible the view
		/// scrolls to it. Nothing happens without an element or an active view.
		/// </summary>
		public static void SelectCode(this LanguageElement element, bool ensureVisible) {
			if (element == null)
				return;
			TextView view = CodeRush.TextViews.Active;
			if (view == null)
				return;
			view.Selection.Set(element.Range, ensureVisible);
		}
	}
}
