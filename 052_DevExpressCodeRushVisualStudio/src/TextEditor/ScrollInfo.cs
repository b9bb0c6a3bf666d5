/*
 * Holds a scroll bar's state: which bar, its unit range, visible unit count and first visible
 * unit.
 */
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.VisualStudio.TextEditor
{
	public class ScrollInfo
	{
		public ScrollBarConstants BarType { get; set; }
		public int MinUnit { get; set; }
		public int MaxUnit { get; set; }
		public int VisibleCount { get; set; }
		public int FirstVisibleUnit { get; set; }
	}
}
