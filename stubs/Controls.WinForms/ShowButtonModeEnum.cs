// Stand-in for the control suite's grid (DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base): when a cell shows
// its editor's buttons.
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base {
	public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }
}
