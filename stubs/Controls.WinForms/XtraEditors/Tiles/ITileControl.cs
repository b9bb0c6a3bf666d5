// Stand-in for the Windows Forms control suite that can't be had: the tile control, as its group and tile lists see it.
namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>The control that shows the tile groups; refreshed whenever a group or tile list changes.</summary>
	public interface ITileControl {
		TileControlViewInfo ViewInfo { get; }
		void OnPropertiesChanged();
	}
}
