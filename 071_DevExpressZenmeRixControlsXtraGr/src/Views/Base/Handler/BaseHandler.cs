/*
 * Declares one delegate in the base view handler namespace. It receives Windows Forms mouse event
 * data and returns nothing.
 */
using DevExpress.ZenmeRix.Utils;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraGrid.Base;
using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
using DevExpress.ZenmeRix.Controls.XtraGrid.Scrolling;
using DevExpress.ZenmeRix.Controls.XtraGrid.Drawing;
using DevExpress.ZenmeRix.Controls.XtraGrid.Internal;
using DevExpress.ZenmeRix.Controls.XtraGrid.Controls;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.BandedGrid.Drawing;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.BandedGrid.Handler;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.BandedGrid.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.BandedGrid;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.Handler {
	/// <summary>
	/// Unlike the event handler delegates, it has no sender parameter. The callee gets only the
	/// MouseEventArgs, which carries the button, click count and position.
	/// </summary>
	public delegate void DoubleClickHandler(MouseEventArgs e);
}
