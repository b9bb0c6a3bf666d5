// Stand-in for the Windows Forms control suite that can't be had: the view state of a tile control.
namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>The view state of a tile control: the tile the mouse is pressing, if any.</summary>
	public class TileControlViewInfo {
		public TileControlHitInfo PressedInfo { get; set; }
	}
}
