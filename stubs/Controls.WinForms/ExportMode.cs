// Stand-in for the control suite's editors (DevExpress.ZenmeRix.Controls.XtraEditors.Repository): what an
// editor's cell gives when its grid is exported.
namespace DevExpress.ZenmeRix.Controls.XtraEditors.Repository {
	public enum ExportMode { Default, Value, DisplayText }
}
