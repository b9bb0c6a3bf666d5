/*
 * Handler for the redo-executed event, taking its RedoExecutedEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	public delegate void RedoExecutedEventHandler(RedoExecutedEventArgs ea);
}
