/*
 * Reads the redo and undo lists as arrays, optionally capped by maxCount, or reads one action by
 * index and the last action of each kind. Undo and Redo each take a chosen action.
 */
namespace DevExpress.ZenmeRix.Undo {
	public interface IUndoManager {
		IUndoRedoAction[] GetRedoActions();
		IUndoRedoAction[] GetRedoActions(int maxCount);
		IUndoRedoAction[] GetUndoActions();
		IUndoRedoAction[] GetUndoActions(int maxCount);
		IUndoRedoAction GetRedoAction(int index);
		IUndoRedoAction GetUndoAction(int index);
		void Redo(IUndoRedoAction action);
		void Undo(IUndoRedoAction action);
		IUndoRedoAction LastRedoAction { get; }
		IUndoRedoAction LastUndoAction { get; }
		int RedoCount { get; }
		int UndoCount { get; }
		void DiscardFrom(IUndoRedoAction action);
	}
}
