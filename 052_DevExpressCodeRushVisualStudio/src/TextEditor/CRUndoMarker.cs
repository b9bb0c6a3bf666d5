using DevExpress.CodeRush.Foundation.Undo;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	/// <summary>A marker step in a buffer's undo history: where a change began, to roll back to.</summary>
	class CRUndoMarker : IUndoMarker {
		public CRUndoMarker(CRUndoManager manager, UndoUnit unit) {
			Manager = manager;
			Unit = unit;
		}
		public CRUndoManager Manager { get; }
		public UndoUnit Unit { get; }
	}
}
