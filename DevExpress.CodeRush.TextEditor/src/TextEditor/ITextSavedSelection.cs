namespace DevExpress.CodeRush.TextEditor {
	/// <summary>A view's selection and caret as saved, to put back after a temporary change.</summary>
	public interface ITextSavedSelection {
		void Restore();
	}
}
