/*
 * Tab header layout result holding the overall size, an array of header rectangles, the scroll
 * state and an emptiness flag.
 */
using System.Windows;

namespace DevExpress.Xpf.Layout.Core {
	public interface ITabHeaderLayoutResult {
		Size Size { get; }
		bool HasScroll { get; }
		Rect[] Headers { get; }
		IScrollResult ScrollResult { get; }
		bool IsEmpty { get; }
	}
}
