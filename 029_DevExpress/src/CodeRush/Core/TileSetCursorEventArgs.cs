/*
 * Pairs a Tile with the editor set-cursor arguments for that tile, both fixed at construction.
 */
namespace DevExpress.CodeRush.Core
{
	public class TileSetCursorEventArgs : TileEventArgs {
		private EditorSetCursorEventArgs _SetCursorArgs;

		public TileSetCursorEventArgs(Tile tile, EditorSetCursorEventArgs ea)
			: base(tile) {
			_SetCursorArgs = ea;
		}

		public EditorSetCursorEventArgs SetCursorArgs
		{
			get { return _SetCursorArgs; }
		}
	}
}
