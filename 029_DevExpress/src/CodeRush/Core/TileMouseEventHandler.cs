/*
 * Sender-style handler for events carrying TileMouseEventArgs.
 */
namespace DevExpress.CodeRush.Core {
	public delegate void TileMouseEventHandler(object sender, TileMouseEventArgs ea);
}
