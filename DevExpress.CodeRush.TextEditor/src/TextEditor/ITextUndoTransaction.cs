namespace DevExpress.CodeRush.TextEditor {
	public interface ITextUndoTransaction {
	}
}
