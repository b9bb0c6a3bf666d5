/*
 * Sender-style handler for events carrying TileVisualMouseEventArgs.
 */
namespace DevExpress.CodeRush.Core {
	public delegate void TileVisualMouseEventHandler(object sender, TileVisualMouseEventArgs ea);
}
