using System.Collections.Generic;

namespace DevExpress.CodeRush.TextEditor {
	/// <summary>A file open in the editor: its path, its buffer, the project it belongs to and the views that show it.</summary>
	public interface ITextDocument {
		string FilePath { get; }
		ITextBuffer TextBuffer { get; }
		IProject GetProject();
		IEnumerable<ITextView> GetAllViews();
	}
}
