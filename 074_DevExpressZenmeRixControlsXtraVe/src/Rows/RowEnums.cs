/*
 * Row filter, separator and sort enumerations, plus a scale mode enumeration in the utilities
 * namespace.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows;
using DevExpress.ZenmeRix.Controls.Utils;

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Rows{
	/// <summary>
	/// Flags makes Custom (1) and Value (2) combinable, so both together give 3, and None is 0.
	/// </summary>
	[Flags]
	public enum RowFilterType { None=0,Custom=1,Value=2}
	public enum SeparatorKind { VertLine, String }
	public enum RowSortOrder { None, Ascending, Descending}
}
namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Utils {
	public enum ScaleMode { Truncate, Add }
}
