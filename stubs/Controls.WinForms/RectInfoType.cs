// Stand-in for the control suite's kinds of extra link rectangles (not served by any registry).
namespace DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo {
	/// <summary>What an extra rectangle beside a link holds: the separator above a group.</summary>
	public enum RectInfoType { Separator }
}
