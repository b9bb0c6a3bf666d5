/*
 * Declares two internal factory delegates for the grid registrator namespace. Each takes no
 * arguments and returns an object of its target type, so a creation step can be stored and run
 * later.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Registrator {
	using System.Windows.Forms;
	using DevExpress.ZenmeRix.Controls.Data;
	using DevExpress.XtraGridLink.NamespaceTest;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Base;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Localization;
	using DevExpress.ZenmeRix.Controls.XtraGrid;
	using System.Security;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Card.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Card;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.ViewInfo;
	using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;
	using DevExpress.ZenmeRix.Controls.XtraGrid.GridInfo;
/// <summary>
/// Returns a BaseInfoRegistrator. Being internal, it can be used only within this assembly.
/// </summary>
internal delegate BaseInfoRegistrator CreateInfoRegistrator();
/// <summary>
/// Returns a ViewPaintStyle. It is internal like the delegate above.
/// </summary>
internal delegate ViewPaintStyle CreateViewPaintStyle();
}
