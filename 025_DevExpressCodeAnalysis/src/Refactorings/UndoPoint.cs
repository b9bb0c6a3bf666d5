using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeAnalysis.Refactorings {
	/// <summary>
	/// The undo step a change was applied in (the parent undo unit the editor opened on the document's buffer):
	/// <see cref="UndoTo"/> takes the buffer back to the text it had before the change.
	/// </summary>
	public class UndoPoint {
		readonly ITextBuffer buffer;
		readonly IParentUndoUnit unit;
		bool undone;
		public UndoPoint(ITextBuffer buffer, IParentUndoUnit unit) {
			this.buffer = buffer;
			this.unit = unit;
		}
		public IParentUndoUnit Unit => unit;
		public void UndoTo() {
			if(undone || buffer == null)
				return;
			undone = true;
			buffer.Undo();
		}
	}
}
