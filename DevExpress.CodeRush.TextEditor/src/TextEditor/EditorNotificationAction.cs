using System;

namespace DevExpress.CodeRush.TextEditor {
	/// <summary>A button of a notification: clicking it runs its action and closes the notification.</summary>
	public class EditorNotificationAction : IEditorNotificationAction {
		readonly Action action;
		public EditorNotificationAction(string text, Action action) {
			Text = text;
			this.action = action;
		}
		public string Text { get; }
		public void Invoke() {
			action?.Invoke();
		}
	}
}
