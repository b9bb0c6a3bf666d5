/*
 * A SetTextChange whose range is the empty range at one point, so executing it inserts the text
 * there without replacing anything.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement {
	public class InsertTextChange : SetTextChange {
		public InsertTextChange(DocChangeElement parent)
			: base(parent) {
		}
		public InsertTextChange(DocChangeElement parent, SourcePoint point, string newText)
			: base(parent, new SourceRange(point, point), newText) {
		}
	}
}
