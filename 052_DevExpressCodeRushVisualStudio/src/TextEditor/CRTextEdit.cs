using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	/// <summary>An edit of an editor buffer: replacements gathered, then applied as one change.</summary>
	class CRTextEdit : ITextEdit {
		readonly Microsoft.VisualStudio.Text.ITextEdit edit;
		public CRTextEdit(Microsoft.VisualStudio.Text.ITextEdit edit) {
			this.edit = edit;
		}
		public bool Replace(int startPosition, int charsToReplace, string replaceWith) {
			return edit.Replace(startPosition, charsToReplace, replaceWith);
		}
		public void Apply() {
			edit.Apply();
		}
		/// <summary>An edit disposed before it is applied is canceled.</summary>
		public void Dispose() {
			edit.Dispose();
		}
	}
}
