// Stand-in for the Windows Forms control suite that can't be had: a tile.
namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>A tile; its control is the one of the group whose tile list holds it.</summary>
	public class TileItem : ITileItem {
		/// <summary>Set by the tile list when the tile is added to it, cleared when it leaves it.</summary>
		public TileItemCollection Collection { get; internal set; }
		public ITileControl Control { get { return Collection == null ? null : Collection.Owner.Control; } }
		/// <summary>The tile's laid-out view, set by the control's view info.</summary>
		public TileItemViewInfo ItemInfo { get; set; }
	}
}
