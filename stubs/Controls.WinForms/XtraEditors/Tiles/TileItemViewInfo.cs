// Stand-in for the Windows Forms control suite that can't be had: the laid-out view of a tile.
namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>The view of one tile in the control's layout.</summary>
	public class TileItemViewInfo {
	}
}
