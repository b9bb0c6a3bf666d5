namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.ViewInfo {
	using DevExpress.ZenmeRix.LookAndFeel;
	using DevExpress.ZenmeRix.Utils;
	using DevExpress.ZenmeRix.Utils.Drawing;
	using DevExpress.ZenmeRix.Utils.Paint;
	using DevExpress.ZenmeRix.Controls.XtraEditors;
	using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
	using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Base;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Columns.Layout;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Filter;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Filter.UI;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Printing;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Printing.Native;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.Events;
	using DevExpress.ZenmeRix.Controls.Data.Selection;
	using DevExpress.Data.Filtering;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Scrolling;	
}
