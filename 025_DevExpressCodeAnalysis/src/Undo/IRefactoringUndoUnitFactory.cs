using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeAnalysis.Undo {
	/// <summary>Makes the undo steps of the solution operations: undoing an added file takes it out of its project, and the reverse.</summary>
	public partial interface IRefactoringUndoUnitFactory {
		IUndoUnit CreateAddFileToProjectUndoUnit(string projectFilePath, string filePath);
		IUndoUnit CreateRemoveFileFromProjectUndoUnit(string projectFilePath, string filePath);
	}
}
