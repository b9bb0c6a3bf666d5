using DevExpress.CodeRush.TextEditor;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	/// <summary>A view's selection (anchor and active point, with the caret at the active point) saved to put back later.</summary>
	class CRTextSavedSelection : ITextSavedSelection {
		readonly IVsTextView view;
		readonly int anchorLine, anchorColumn, endLine, endColumn;
		readonly bool saved;

		public CRTextSavedSelection(IVsTextView view) {
			this.view = view;
			saved = view != null && view.GetSelection(out anchorLine, out anchorColumn, out endLine, out endColumn) >= 0;
		}
		public void Restore() {
			if (saved)
				view.SetSelection(anchorLine, anchorColumn, endLine, endColumn);
		}
	}
}
