/*
 * Handler for the undo-executed event, taking its UndoExecutedEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	public delegate void UndoExecutedEventHandler(UndoExecutedEventArgs ea);
}
