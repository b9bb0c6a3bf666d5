/*
 * An IndentionSetTextChange over the empty range at one point, so its text is inserted there, with
 * the same line-break handling, instead of replacing anything.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement {
	public class IndentionInsertTextChange : IndentionSetTextChange {
		public IndentionInsertTextChange(DocChangeElement parent)
			: base(parent) {
		}
		public IndentionInsertTextChange(DocChangeElement parent, SourcePoint point, string newText)
			: base(parent, new SourceRange(point, point), newText) {
		}
	}
}
