using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public abstract partial class TextView {
		/// <summary>
		/// Scrolls the view so that the point shows, as for an empty range there.
		/// </summary>
		public void ShowText(SourcePoint point) {
			ShowText(new SourceRange(point, point));
		}

		public void EnsureSpanIsVisible(int startLine, int startOffset, int endLine, int endOffset) {
			MakeVisible(startLine, startOffset, endLine, endOffset);
		}

		public void Select(int anchorLine, int anchorColumn, int activeLine, int activeColumn, bool ensureVisible) {
			Selection.Set(anchorLine, anchorColumn, activeLine, activeColumn, ensureVisible);
		}
	}
}
