/*
 * Single-argument delegates for undo and redo actions that are executing, have executed or were
 * cancelled.
 */
namespace DevExpress.ZenmeRix.Undo {
	public delegate void UndoRedoActionCancelledEventHandler(UndoRedoActionCancelledEventArgs ea);
	public delegate void UndoRedoActionExecutedEventHandler(UndoRedoActionExecutedEventArgs ea);
	public delegate void UndoRedoActionExecutingEventHandler(UndoRedoActionExecutingEventArgs ea);
}
