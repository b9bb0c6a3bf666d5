using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	/// <summary>
	/// Renames a project's file through the IDE (its extension kept: "Foo" renames "Bar.cs" to "Foo.cs"), as one step the
	/// user can undo when asked (implemented over the IDE's projects by 052). Each call tells whether the IDE renamed it.
	/// </summary>
	public interface IDocumentRenameService {
		bool RenameDocument(Document document, string newName, bool withUndo = false);
		bool RenameDocument(string projectFilePath, string filePath, string newName, bool withUndo = false);
	}
}
