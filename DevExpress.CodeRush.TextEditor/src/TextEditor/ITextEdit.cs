namespace DevExpress.CodeRush.TextEditor {
	/// <summary>Edits gathered and applied to a buffer as one change (positions are those before the edit).</summary>
	public interface ITextEdit : System.IDisposable {
		bool Replace(int startPosition, int charsToReplace, string replaceWith);
		void Apply();
	}
}
