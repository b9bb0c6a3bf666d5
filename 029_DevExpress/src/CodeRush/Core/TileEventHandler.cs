/*
 * Sender-style handler for events carrying TileEventArgs.
 */
namespace DevExpress.CodeRush.Core {
	public delegate void TileEventHandler(object sender, TileEventArgs ea);
}
