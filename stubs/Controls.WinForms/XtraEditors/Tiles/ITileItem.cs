// Stand-in for the Windows Forms control suite that can't be had: what a tile list takes (a tile).
namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>A tile, as a tile list takes it.</summary>
	public interface ITileItem {
	}
}
