/*
 * Tells whether an IUndoRedoAction sits on the undo side or the redo side.
 */
namespace DevExpress.ZenmeRix.Undo {
	public enum UndoRedoActionType {
		UndoAction,
		RedoAction,
	}
}
