namespace DevExpress.CodeRush.TextEditor {
	/// <summary>A button or link of a notification.</summary>
	public interface IEditorNotificationAction {
		string Text { get; }
		void Invoke();
	}
}
