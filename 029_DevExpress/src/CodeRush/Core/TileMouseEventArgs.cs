/*
 * Extends both tile argument types with the editor mouse arguments of the event, so handlers
 * receive the tile or tile visual together with the mouse data. Both values are set once in the
 * constructor.
 */
namespace DevExpress.CodeRush.Core
{
	public class TileMouseEventArgs : TileEventArgs {
		private EditorMouseEventArgs _MouseArgs;

		public TileMouseEventArgs(Tile tile, EditorMouseEventArgs ea)
			: base(tile) {
			_MouseArgs = ea;
		}

		public EditorMouseEventArgs MouseArgs
		{
			get { return _MouseArgs; }
		}
	}

	public class TileVisualMouseEventArgs : TileVisualEventArgs {
		private EditorMouseEventArgs _MouseArgs;

		public TileVisualMouseEventArgs(DevExpress.ZenmeRix.Adornments.TileVisual tile, EditorMouseEventArgs ea)
			: base(tile) {
			_MouseArgs = ea;
		}

		public EditorMouseEventArgs MouseArgs {
			get { return _MouseArgs; }
		}
	}
}
