using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeAnalysis.Undo {
	/// <summary>Records a step that no single edit of a document makes (a file added to a project, ...) in the IDE's undo history.</summary>
	public interface IUndoServices {
		void AddUndo(IUndoUnit unit);
	}
}
