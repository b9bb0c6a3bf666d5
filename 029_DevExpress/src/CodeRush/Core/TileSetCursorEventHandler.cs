/*
 * Sender-style handler for events carrying TileSetCursorEventArgs.
 */
namespace DevExpress.CodeRush.Core {
	public delegate void TileSetCursorEventHandler(object sender, TileSetCursorEventArgs ea);
}
