/*
 * Handler for the undo-executing event, taking its UndoExecutingEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	public delegate void UndoExecutingEventHandler(UndoExecutingEventArgs ea);
}
