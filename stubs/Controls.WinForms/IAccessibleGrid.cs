// Stand-in for the control suite's accessibility interface of its grids (not served by any
// registry): only the members the parts call.
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace DevExpress.ZenmeRix.Controls.Accessibility {
	public interface IAccessibleGrid {
		/// <summary>The horizontal scroll bar; null when the grid has none.</summary>
		ScrollBarBase HScroll { get; }
		ScrollBarBase VScroll { get; }
	}
}
