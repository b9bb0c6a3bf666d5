namespace DevExpress.CodeRush.TextEditor {
	public interface IEditorNotificationTextSpan {
		string Text { get; }
		bool IsBold { get; }
	}
}
