/*
 * Declares the scroll bar orientation choice for layout views. Default (0) comes ahead of
 * Horizontal (1) and Vertical (2).
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout {
	using System.Windows.Forms;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using DevExpress.ZenmeRix.Utils.Serializing;
	using DevExpress.XtraPrinting;
	using DevExpress.XtraPrinting.Drawing;
	using DevExpress.XtraPrinting.Native;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Base;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Controls;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Drawing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Filter;
	using DevExpress.ZenmeRix.Controls.XtraGrid.GridInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Localization;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Printing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Printing.Localization;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Printing.Native;
	using DevExpress.ZenmeRix.Controls.XtraGrid.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.Painter;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Scrolling;
	using DevExpress.ZenmeRix.Controls.Data;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Columns.Layout;

	#region Enums
	/// <summary>
	/// Default is 0, so an unset field of this type reads as Default rather than as Horizontal or
	/// Vertical. Code that reads it has to map Default to a concrete orientation or treat it as a
	/// case of its own.
	/// </summary>
	public enum ScrollBarOrientation { Default, Horizontal, Vertical }
	#endregion
}
