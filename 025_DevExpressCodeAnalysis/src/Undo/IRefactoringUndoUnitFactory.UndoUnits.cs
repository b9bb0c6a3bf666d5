using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeAnalysis.Undo {
	public partial interface IRefactoringUndoUnitFactory {
		/// <summary>Records a step made elsewhere (a resource file written, ...) in the IDE's undo history.</summary>
		void RegisterUndoUnit(IUndoUnit unit);
		/// <summary>The undo step of a project file's rename to newName (its extension kept): renaming it back.</summary>
		IUndoUnit CreateRenameDocumentUndoUnit(string projectFilePath, string filePath, string newName);
	}
}
