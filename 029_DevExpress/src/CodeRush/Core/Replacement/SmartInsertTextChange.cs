/*
 * An insertion form of SmartSetTextChange whose range is the empty range at the given point.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement {
	public class SmartInsertTextChange : SmartSetTextChange {
		public SmartInsertTextChange(DocChangeElement parent)
			: base(parent) {
		}
		public SmartInsertTextChange(DocChangeElement parent, SourcePoint point, string newText)
			: base(parent, new SourceRange(point, point), newText) {
		}

		/// <summary>
		/// Block changes are requested only when there is text to insert.
		/// </summary>
		protected override bool NeedAddBlockChanges(){
			return !(NewText == null || NewText == string.Empty);
		}
	}
}
