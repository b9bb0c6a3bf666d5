/*
 * Contract for querying cached visual infos: whether horizontal adornments meet a column range on
 * a line, how much bottom space a line transformation adds, and the full set of infos.
 */
using DevExpress.CodeRush.TextEditor;
using System.Collections.Generic;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	interface IVisualInfoCache
	{
		/// <summary>
		/// The Intersection result is a flag set, so it can be Start, End, both, or Unknown.
		/// </summary>
		Intersection ContainsHorizontalAdornments(ITextView view, int line, int startColumnOffset, int endColumnOffset);
		double GetLineTransformationBottomSpace(int line);
		IEnumerable<ElementVisualInfo> GetVisualInfos();
	}
}
