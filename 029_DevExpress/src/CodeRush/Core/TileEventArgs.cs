/*
 * Two simple argument holders, one wrapping a Tile and the other a TileVisual adornment. Each
 * value is fixed at construction and can only be read.
 */
namespace DevExpress.CodeRush.Core {
	public class TileEventArgs {
		private Tile _Tile;

		public TileEventArgs(Tile tile) {
			_Tile = tile;
		}

		public Tile Tile {
			get { return _Tile; }
		}
	}

	public class TileVisualEventArgs {
		private DevExpress.ZenmeRix.Adornments.TileVisual _Tile;

		public TileVisualEventArgs(DevExpress.ZenmeRix.Adornments.TileVisual tile) {
			_Tile = tile;
		}

		public DevExpress.ZenmeRix.Adornments.TileVisual Tile {
			get { return _Tile; }
		}
	}
}
