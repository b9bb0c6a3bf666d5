// Stand-in for the control suite's parts of a link's view info (not served by any registry).
namespace DevExpress.ZenmeRix.Controls.XtraBars.ViewInfo {
	/// <summary>The part of a link's view info that is asked for: its bounds.</summary>
	public enum LinkViewInfoRange { Bounds }
}
