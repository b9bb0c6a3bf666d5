/*
 * Extends the base preview window with a settable TextView and a way to move it clear of reserved
 * source ranges; the attribute hides it from editor browsing.
 */
using System.ComponentModel;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface ICodePreviewWindow : ICodePreviewWindowBase {
		void CorrectLocation(IEnumerable<SourceRange> reservedRanges);
		TextView TextView { get; set; }
	}
}
