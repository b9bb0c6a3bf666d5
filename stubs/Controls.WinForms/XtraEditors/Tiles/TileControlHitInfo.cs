// Stand-in for the Windows Forms control suite that can't be had: what is under the mouse in a tile control.
namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>The tile view found at a point of the control.</summary>
	public class TileControlHitInfo {
		public TileControlHitInfo(TileItemViewInfo itemInfo) { ItemInfo = itemInfo; }
		public TileItemViewInfo ItemInfo { get; private set; }
	}
}
