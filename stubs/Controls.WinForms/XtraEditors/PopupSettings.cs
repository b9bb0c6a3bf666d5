// Stand-in for the Windows Forms control suite that can't be had (no registry serves it): the popup
// editor's settings that Organize Members' tree of groups sets (called members only).
namespace DevExpress.ZenmeRix.Controls.XtraEditors.Controls {
	/// <summary>What opens a popup editor's popup: a click, a double click, or only the code (Never).</summary>
	public enum ShowDropDown { SingleClick, DoubleClick, Never }
	/// <summary>The border of a popup editor's popup.</summary>
	public enum PopupBorderStyles { Default, Simple, Flat, Style3D, NoBorder }
}
