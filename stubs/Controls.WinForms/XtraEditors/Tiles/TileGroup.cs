// Stand-in for the Windows Forms control suite that can't be had: a group of tiles.
namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>A group of tiles; its control is the one that owns the group list it is in.</summary>
	public class TileGroup {
		public TileGroup() { Items = new TileItemCollection(this); }
		public TileItemCollection Items { get; private set; }
		/// <summary>Set by the group list when the group is added to it, cleared when it leaves it.</summary>
		public TileGroupCollection Groups { get; internal set; }
		public ITileControl Control { get { return Groups == null ? null : Groups.Owner; } }
	}
}
