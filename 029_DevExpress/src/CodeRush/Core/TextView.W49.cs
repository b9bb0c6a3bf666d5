using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public abstract partial class TextView {
		/// <summary>
		/// Scrolls the view so that the point shows, as for an empty range there.
		/// </summary>
		public void ShowText(SourcePoint point) {
			ShowText(new SourceRange(point, point));
		}
	}
}
