using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Selects a language element's code in the editor, and tells how it stands to the selection.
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

		/// <summary>The selection of the active view; the caret where nothing is selected.</summary>
		static SourceRange ActiveSelection {
			get {
				TextView view = CodeRush.TextViews.Active;
				if (view == null)
					return SourceRange.Empty;
				if (view.Selection.Exists)
					return view.Selection.LogicalRange;
				return new SourceRange(view.Caret.SourcePoint);
			}
		}
		/// <summary>Whether the element's range holds the whole selection of the active view.</summary>
		public static bool ContainsSelection(this LanguageElement element) {
			SourceRange selection = ActiveSelection;
			return element != null && !selection.IsEmpty && element.Range.Contains(selection);
		}
		/// <summary>Whether the selection of the active view is exactly the element's range.</summary>
		public static bool MatchesSelection(this LanguageElement element) {
			SourceRange selection = ActiveSelection;
			return element != null && !selection.IsEmpty && element.Range == selection;
		}
	}
}
