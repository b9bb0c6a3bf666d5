// Stand-in for the control suite's indent sides (not served by any registry).
namespace DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo {
	/// <summary>A side of a popup's content.</summary>
	public enum BarIndent { Left, Top, Right, Bottom }
}
