/*
 * Sender-style handler for events carrying TileVisualEventArgs.
 */
namespace DevExpress.CodeRush.Core {
	public delegate void TileVisualEventHandler(object sender, TileVisualEventArgs ea);
}
