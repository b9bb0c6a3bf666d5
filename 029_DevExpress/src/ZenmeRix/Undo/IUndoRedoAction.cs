/*
 * One undo or redo entry: its description, index, type, owning manager, attached object and OLE
 * undo unit.
 */
using DevExpress.CodeRush.Interop.OLE.Helpers;

namespace DevExpress.ZenmeRix.Undo {
	public interface IUndoRedoAction {
		string Description { get; }
		int Index { get; }
		UndoRedoActionType Type { get; }
		IUndoManager UndoManager { get; }
		object Object { get; }
		IUndoUnit UndoUnit { get; }
	}
}
